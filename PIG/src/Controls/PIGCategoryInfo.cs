/*
 * Defines the component categories offered in the pickers as fixed 3D, 2D and truss groups of
 * Revit built-in categories, with a single rebar category checked separately. Static helpers split
 * a category list against stored ids into used and remaining parts, or flag entries already in use
 * by switching AlreadyAddedCategoryWarning to Visible, which IsToolTipEnabled then reads. Every
 * group getter builds new instances on each call, so warning flags set on one list never appear on
 * a list fetched later. All matching compares the long Id values cast from BuiltInCategory, never
 * object references.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PIG.Controls
{
    /// <summary>
    /// A component category as shown in the pickers. Id holds the BuiltInCategory value widened to
    /// long so it can be compared with stored id lists.
    /// </summary>
    public class PIGCategoryInfo
    {
        public long Id { get; set; }
        public string CategoryName { get; set; }
        /// <summary>
        /// Set to Collapsed by the constructor; the two warning helpers below only ever switch it
        /// to Visible, and no code shown here sets it back.
        /// </summary>
        public Visibility AlreadyAddedCategoryWarning { get; set; }
        /// <summary>
        /// Computed from the warning's visibility; the setter does nothing, so bindings that write
        /// to it have no effect.
        /// </summary>
        public bool IsToolTipEnabled
        {
            get
            {
                // Only Visible enables the tooltip, so a Hidden warning disables it in the same
                // way as a Collapsed one.
                return AlreadyAddedCategoryWarning == Visibility.Visible;
            }
            set
            {

            }
        }


        /// <summary>
        /// The display name is stored exactly as passed; only the id is converted and the warning
        /// starts collapsed.
        /// </summary>
        public PIGCategoryInfo(BuiltInCategory targetId, string targetCategory)
        {
            // The cast keeps the enum's numeric value, so a stored id matches only if it was saved
            // from the same BuiltInCategory value.
            Id = (long)targetId;
            CategoryName = targetCategory;
            AlreadyAddedCategoryWarning = Visibility.Collapsed;
        }

        /// <summary>
        /// Builds a new two-entry list on each call; IsTrussCategory rebuilds it for every lookup.
        /// </summary>
        public static IList<PIGCategoryInfo> GetTrussCategories()
        {
            List<PIGCategoryInfo> trussCategories = new List<PIGCategoryInfo>();

            trussCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_StructuralTruss, "Structural Trusses"));
            trussCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Truss, "Trusses"));

            return trussCategories;
        }

        /// <summary>
        /// Entries are listed in display order, and the split and warning helpers keep that order
        /// in their results. A new list with new instances is built on each call.
        /// </summary>
        public static IList<PIGCategoryInfo> GetThreeDPIGCategories()
        {
            List<PIGCategoryInfo> threeDPIGCategories = new List<PIGCategoryInfo>();

            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_DuctTerminal, "Air Terminals"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_CableTrayFitting, "Cable Tray Fittings"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Casework, "Casework"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Columns, "Columns"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_CommunicationDevices, "Communication Devices"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_ConduitFitting, "Conduit Fittings"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_DataDevices, "Data Devices"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Doors, "Doors"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_DuctAccessory, "Duct Acessories"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_DuctFitting, "Duct Fittings"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_ElectricalEquipment, "Electrical Equipment"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_ElectricalFixtures, "Electrical Fixtures"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Entourage, "Entourage"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_FireAlarmDevices, "Fire Alarm Devices"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Furniture, "Furniture"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_FurnitureSystems, "Furniture Systems"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_GenericModel, "Generic Models"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_LightingDevices, "Lighting Devices"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_LightingFixtures, "Lighting Fixtures"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Mass, "Mass"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_MechanicalEquipment, "Mechanical Equipment"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_NurseCallDevices, "Nurse Call Devices"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Parking, "Parking"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_PipeAccessory, "Pipe Accessories"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_PipeFitting, "Pipe Fittings"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Planting, "Planting"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_PlumbingFixtures, "Plumbing Fixtures"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_StairsRailing, "Railings"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_RailingSupport, "Railing Supports"));
            // Some entries take their display name from LabelUtils, so it follows the running
            // Revit language; the others keep fixed English names.
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_StairsRailingBaluster, LabelUtils.GetLabelFor(BuiltInCategory.OST_StairsRailingBaluster)));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_RailingTermination, "Railing Terminator"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_SecurityDevices, "Security Devices"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Site, "Site"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_SpecialityEquipment, "Specialty Equipment"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Sprinklers, "Sprinklers"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_StructuralColumns, "Structural Columns"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_StructConnections, "Structural Connections"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_StructuralFoundation, "Structural Foundations"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_StructuralFraming, "Structural Framing"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_StructuralStiffener, "Structural Stiffeners"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_TelephoneDevices, "Telephone Devices"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Windows, "Windows"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_CurtainWallPanels, "Curtain Panels"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_BoundaryConditions, "Boundary Conditions"));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_MedicalEquipment, LabelUtils.GetLabelFor(BuiltInCategory.OST_MedicalEquipment)));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_Signage, LabelUtils.GetLabelFor(BuiltInCategory.OST_Signage)));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_FireProtection, LabelUtils.GetLabelFor(BuiltInCategory.OST_FireProtection)));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_AudioVisualDevices, LabelUtils.GetLabelFor(BuiltInCategory.OST_AudioVisualDevices)));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_FoodServiceEquipment, LabelUtils.GetLabelFor(BuiltInCategory.OST_FoodServiceEquipment)));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_VerticalCirculation, LabelUtils.GetLabelFor(BuiltInCategory.OST_VerticalCirculation)));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_MEPAncillaryFraming, LabelUtils.GetLabelFor(BuiltInCategory.OST_MEPAncillaryFraming)));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_FabricationDuctworkStiffeners, LabelUtils.GetLabelFor(BuiltInCategory.OST_FabricationDuctworkStiffeners)));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_MechanicalControlDevices, LabelUtils.GetLabelFor(BuiltInCategory.OST_MechanicalControlDevices)));
            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_PlumbingEquipment, LabelUtils.GetLabelFor(BuiltInCategory.OST_PlumbingEquipment)));

            return threeDPIGCategories;
        }

        /// <summary>
        /// The 2D group has three entries, and only ids from this list make GetPIGCategoryType
        /// return TwoD.
        /// </summary>
        public static IList<PIGCategoryInfo> GetTwoDPIGCategories()
        {
            List<PIGCategoryInfo> twoDPIGCategories = new List<PIGCategoryInfo>();

            twoDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_DetailComponents, "Detail Items"));
            twoDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_ProfileFamilies, "Profiles"));
            twoDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_DivisionProfile, "Division Profiles"));

            return twoDPIGCategories;
        }

        /// <summary>
        /// Keeps, in the order of targetPIGCategories, the categories whose Id is in the id list;
        /// ConvertToPIGCategoryInfo and GetPIGLeftCategories split the same list into complementary
        /// parts.
        /// </summary>
        public static IList<PIGCategoryInfo> ConvertToPIGCategoryInfo(IList<PIGCategoryInfo> targetPIGCategories, IList<long> usedCategoryIds)
        {
            // The result is a new list, while the entries in it are the same instances as in
            // targetPIGCategories, so a warning set on one shows in both.
            IList<PIGCategoryInfo> usedCategories = new List<PIGCategoryInfo>();

            // An empty target list or an empty id list gives an empty result. With target [Doors,
            // Windows] and ids [Doors, Doors], the result is [Doors].
            foreach (var targetpigCategory in targetPIGCategories)
            {
                var isUsed = false;

                // The loop does not stop at the first match, so duplicate ids in the list still
                // add a category only once.
                foreach (var usedCategoryId in usedCategoryIds)
                {
                    if (targetpigCategory.Id == usedCategoryId)
                    {
                        isUsed = true;
                    }
                }

                if (isUsed)
                {
                    usedCategories.Add(targetpigCategory);
                }
            }

            return usedCategories;
        }

        /// <summary>
        /// Returns the complement of ConvertToPIGCategoryInfo for the same inputs: the categories
        /// whose Id is absent from the list. With target [Doors, Windows] and ids [Doors], this
        /// returns [Windows]; with no ids it returns every category in its original order.
        /// </summary>
        public static IList<PIGCategoryInfo> GetPIGLeftCategories(IList<PIGCategoryInfo> targetPIGCategories, IList<long> usedCategoryIds)
        {
            IList<PIGCategoryInfo> leftCategories = new List<PIGCategoryInfo>();

            foreach (var targetpigCategory in targetPIGCategories)
            {
                var isUsed = false;

                // Each category is compared with every id and the loop does not stop at a match,
                // so the work grows with the product of the two list sizes.
                foreach (var usedCategoryId in usedCategoryIds)
                {
                    if (targetpigCategory.Id == usedCategoryId)
                    {
                        isUsed = true;
                    }
                }

                // An id that matches no category is simply ignored, and no entry is added for it.
                if (!isUsed)
                {
                    leftCategories.Add(targetpigCategory);
                }
            }

            return leftCategories;
        }

        /// <summary>
        /// Marks entries in place and returns the same list instance; warnings already set are
        /// never cleared.
        /// </summary>
        public static IList<PIGCategoryInfo> ThreeDPIGWithAlreadyUsedWarnings(IList<PIGCategoryInfo> targetPIGCategories, IList<PIGCategoryInfo> usedCategories)
        {
            // The local function is static, so it captures nothing and reads only its two
            // arguments.
            static bool IsAlreadyPresent(IList<PIGCategoryInfo> currentCategories, PIGCategoryInfo targetpigCategory)
            {
                // Matching is by Id, not by reference, so an instance from a freshly built list
                // still matches. An empty usedCategories list marks nothing.
                return currentCategories.Any(x => x.Id == targetpigCategory.Id);
            }

            // Entries are changed in place, so any view bound to these same objects sees the new
            // warning state.
            foreach (var targetpigCategory in targetPIGCategories)
            {
                if (IsAlreadyPresent(usedCategories, targetpigCategory))
                {
                    targetpigCategory.AlreadyAddedCategoryWarning = Visibility.Visible;
                }
            }

            // Callers get back the same list they passed in, not a copy, with some entries
            // possibly now flagged.
            return targetPIGCategories;
        }

        /// <summary>
        /// Same as ThreeDPIGWithAlreadyUsedWarnings but matches against raw ids.
        /// </summary>
        public static IList<PIGCategoryInfo> GetPIGWithAlreadyUsedWarnings(IList<PIGCategoryInfo> targetPIGCategories, IList<long> usedCategoryIds)
        {
            // Unlike the 3D variant, this one takes raw stored ids, so callers can flag entries
            // straight from saved id lists without building category objects first.
            static bool IsAlreadyPresent(IList<long> currentCategories, PIGCategoryInfo targetpigCategory)
            {
                // Any stops at the first equal id, so duplicate ids in the list cost nothing extra
                // and flag the entry only once.
                return currentCategories.Any(x => x == targetpigCategory.Id);
            }

            foreach (var targetpigCategory in targetPIGCategories)
            {
                if (IsAlreadyPresent(usedCategoryIds, targetpigCategory))
                {
                    // As in the 3D variant, the flag is only raised here, so calling this twice
                    // with different id lists leaves the union of both flagged.
                    targetpigCategory.AlreadyAddedCategoryWarning = Visibility.Visible;
                }
            }

            return targetPIGCategories;
        }


        /// <summary>
        /// The checks run in order 3D, 2D, rebar, truss, so an id found in more than one group
        /// takes the first. Each call rebuilds the category lists.
        /// </summary>
        public static PIGCategoryType GetPIGCategoryType(long currentCategoryId)
        {
            if (PIGCategoryInfo.IsThreeDCategory(currentCategoryId))
            {
                return PIGCategoryType.ThreeD;
            }
            if (PIGCategoryInfo.IsTwoDCategory(currentCategoryId))
            {
                return PIGCategoryType.TwoD;
            }
            // The rebar check runs after 3D and 2D, but it matches only OST_RebarShape, which
            // appears in neither of those lists, so for that id the order has no effect.
            if (PIGCategoryInfo.IsRebarCategory(currentCategoryId))
            {
                return PIGCategoryType.Rebar;
            }
            if (PIGCategoryInfo.IsTrussCategory(currentCategoryId))
            {
                return PIGCategoryType.Truss;
            }

            // Any id outside all four groups, such as OST_Walls, falls through to Unknown.
            return PIGCategoryType.Unknown;
        }

        private static bool IsThreeDCategory(long currentCategoryId)
        {
            // This builds the full 3D list, including the LabelUtils calls, on every check, just
            // to compare ids.
            var threeDPIGCategories = GetThreeDPIGCategories();

            foreach (var category in threeDPIGCategories)
            {
                if (category.Id == currentCategoryId)
                {
                    // Returns at the first equal Id; since each category appears once in the list,
                    // this decides membership.
                    return true;
                }
            }
            return false;
        }

        private static bool IsTrussCategory(long currentCategoryId)
        {
            // The truss check is only reached after the 3D, 2D and rebar checks have all failed.
            var trussCategories = GetTrussCategories();

            foreach (var category in trussCategories)
            {
                if (category.Id == currentCategoryId)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsTwoDCategory(long currentCategoryId)
        {
            // The list is rebuilt on every call in the same way as the 3D and truss lookups, with
            // fixed English names and no LabelUtils calls.
            var targetTwoDPIGCategories = GetTwoDPIGCategories();

            foreach (var category in targetTwoDPIGCategories)
            {
                if (category.Id == currentCategoryId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rebar has no list getter, so this group cannot be shown or split by the list helpers
        /// above; it exists only for classification.
        /// </summary>
        private static bool IsRebarCategory(long currentCategoryId)
        {
            // The rebar group is the single id tested here.
            if ((long)BuiltInCategory.OST_RebarShape == currentCategoryId)
            {
                // Only an exact match with the OST_RebarShape value returns true here.
                return true;
            }
            return false;
        }
    }
}
