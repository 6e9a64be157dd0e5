/*
 * Category kinds for a family, with Unknown set to -1, below the numbered kinds.
 */
namespace PIG.Controls {
    public enum PIGCategoryType {
        Unknown = -1,
        ThreeD = 0,
        TwoD = 1,
        Annotation = 2,
        Rebar = 3,
        Truss = 4
    }
}
