namespace PIG {
    /// <summary>
    /// Enum to determine PIG view type of filtered family 
    /// </summary>
    public enum PIGViewType {
        /// <summary>
        /// Ordinals 0-3 are top views, 4-8 are plan and elevations, 9-12 are bottom views; keep
        /// them stable.
        /// </summary>
        TopFrontRight = 0,
        TopRightBack = 1,
        TopBackLeft = 2,
        TopLeftFront = 3,
        FloorPlan = 4,
        FrontElevation = 5,
        BackElevation = 6,
        RightElevation = 7,
        LeftElevation = 8,
        BottomFrontRight = 9,
        BottomRightBack = 10,
        BottomBackLeft = 11,
        BottomLeftFront = 12,
    }
}
