using Autodesk.Revit.DB;
using PIG.Utils;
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
        public Visibility AlreadyAddedCategoryWarning { get; set; }
        /// <summary>
        /// Computed from the warning's visibility; the setter does nothing, so bindings that write
        /// to it have no effect.
        /// </summary>
        public bool IsToolTipEnabled
        {
            get
            {
                return AlreadyAddedCategoryWarning == Visibility.Visible;
            }
            set
            {

            }
        }


        public PIGCategoryInfo(BuiltInCategory targetId, string targetCategory)
        {
            Id = (long)targetId;
            CategoryName = targetCategory;
            AlreadyAddedCategoryWarning = Visibility.Collapsed;
        }

        public static IList<PIGCategoryInfo> GetTrussCategories()
        {
            List<PIGCategoryInfo> threeDPIGCategories = new List<PIGCategoryInfo>();

            threeDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_StructuralTruss, "Structural Trusses"));
            // Some categories are built by casting a raw number to BuiltInCategory instead of
            // using a named member.
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2009600), "Trusses"));

            return threeDPIGCategories;
        }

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
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2000948), "Railing Supports"));
            // Some entries take their display name from LabelUtils, so it follows the running
            // Revit language; the others keep fixed English names.
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2000127), LabelUtils.GetLabelFor((BuiltInCategory)(-2000127))));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2000949), "Railing Terminator"));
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
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2005301), "Boundary Conditions"));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2001046), LabelUtils.GetLabelFor((BuiltInCategory)(-2001046))));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2001058), LabelUtils.GetLabelFor((BuiltInCategory)(-2001058))));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2001049), LabelUtils.GetLabelFor((BuiltInCategory)(-2001049))));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2001055), LabelUtils.GetLabelFor((BuiltInCategory)(-2001055))));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2001043), LabelUtils.GetLabelFor((BuiltInCategory)(-2001043))));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2001052), LabelUtils.GetLabelFor((BuiltInCategory)(-2001052))));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2008231), LabelUtils.GetLabelFor((BuiltInCategory)(-2008231))));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2008228), LabelUtils.GetLabelFor((BuiltInCategory)(-2008228))));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2008232), LabelUtils.GetLabelFor((BuiltInCategory)(-2008232))));
            threeDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2008234), LabelUtils.GetLabelFor((BuiltInCategory)(-2008234))));

            return threeDPIGCategories;
        }

        public static IList<PIGCategoryInfo> GetTwoDPIGCategories()
        {
            List<PIGCategoryInfo> twoDPIGCategories = new List<PIGCategoryInfo>();

            twoDPIGCategories.Add(new PIGCategoryInfo(BuiltInCategory.OST_DetailComponents, "Detail Items"));
            twoDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2003000), "Profiles"));
            twoDPIGCategories.Add(new PIGCategoryInfo((BuiltInCategory)(-2008165), "Division Profiles"));

            return twoDPIGCategories;
        }

        /// <summary>
        /// Keeps, in the order of targetPIGCategories, the categories whose Id is in the id list;
        /// ConvertToPIGCategoryInfo and GetPIGLeftCategories split the same list into complementary
        /// parts.
        /// </summary>
        public static IList<PIGCategoryInfo> ConvertToPIGCategoryInfo(IList<PIGCategoryInfo> targetPIGCategories, IList<long> UsedThreeDPICategories)
        {
            IList<PIGCategoryInfo> usedCategories = new List<PIGCategoryInfo>();

            foreach (var targetpigCategory in targetPIGCategories)
            {
                var prsent = false;

                // The loop does not stop at the first match, so duplicate ids in the list still
                // add a category only once.
                foreach (var targetUsedThreeDPICategory in UsedThreeDPICategories)
                {
                    if (targetpigCategory.Id == targetUsedThreeDPICategory)
                    {
                        prsent = true;
                    }
                }

                if (prsent)
                {
                    usedCategories.Add(targetpigCategory);
                }
            }

            return usedCategories;
        }

        public static IList<PIGCategoryInfo> GetPIGLeftCategories(IList<PIGCategoryInfo> targetPIGCategories, IList<long> UsedThreeDPICategories)
        {
            IList<PIGCategoryInfo> leftCategories = new List<PIGCategoryInfo>();

            foreach (var targetpigCategory in targetPIGCategories)
            {
                var prsent = false;

                foreach (var targetUsedThreeDPICategory in UsedThreeDPICategories)
                {
                    if (targetpigCategory.Id == targetUsedThreeDPICategory)
                    {
                        prsent = true;
                    }
                }

                if (!prsent)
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
        public static IList<PIGCategoryInfo> ThreeDPIGWithAlreadyUsedWarnings(IList<PIGCategoryInfo> targetPIGCategories, IList<PIGCategoryInfo> UsedThreeDPICategories)
        {
            static bool IsAlreadyPresent(IList<PIGCategoryInfo> currentCategories, PIGCategoryInfo targetpigCategory)
            {
                return currentCategories.Any(x => x.Id == targetpigCategory.Id);
            }

            foreach (var targetpigCategory in targetPIGCategories)
            {
                if (IsAlreadyPresent(UsedThreeDPICategories, targetpigCategory))
                {
                    targetpigCategory.AlreadyAddedCategoryWarning = Visibility.Visible;
                }
            }

            return targetPIGCategories;
        }

        /// <summary>
        /// Same as ThreeDPIGWithAlreadyUsedWarnings but matches against raw ids.
        /// </summary>
        public static IList<PIGCategoryInfo> GetPIGWithAlreadyUsedWarnings(IList<PIGCategoryInfo> targetPIGCategories, IList<long> UsedThreeDPICategories)
        {
            static bool IsAlreadyPresent(IList<long> currentCategories, PIGCategoryInfo targetpigCategory)
            {
                return currentCategories.Any(x => x == targetpigCategory.Id);
            }

            foreach (var targetpigCategory in targetPIGCategories)
            {
                if (IsAlreadyPresent(UsedThreeDPICategories, targetpigCategory))
                {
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
            if (PIGCategoryInfo.IsRebarCategory(currentCategoryId))
            {
                return PIGCategoryType.Rebar;
            }
            if (PIGCategoryInfo.IsTrussCategory(currentCategoryId))
            {
                return PIGCategoryType.Truss;
            }

            return PIGCategoryType.Unknown;
        }

        private static bool IsThreeDCategory(long currentCategoryId)
        {
            var threeDPIGCategories = GetThreeDPIGCategories();

            foreach (var category in threeDPIGCategories)
            {
                if (category.Id == currentCategoryId)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsTrussCategory(long currentCategoryId)
        {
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

        private static bool IsRebarCategory(long currenCategoryId)
        {
            // The rebar group is the single id tested here.
            if ((long)(BuiltInCategory)(-2009013) == currenCategoryId)
            {
                return true;
            }
            return false;
        }
    }
}
