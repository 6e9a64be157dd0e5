namespace PIG.LicenseManagers {
    internal enum LicensePermission {
        /// <summary>
        /// Used on DM default value, prevents service from staying trial just because of license fail or internet problem
        /// </summary>
        NotConnected = 99,
        /// <summary>
        /// A default of zero means Free; a denied licence must be set to -1 explicitly.
        /// </summary>
        NotPermitted = -1,
        Free = 0,
        Desktop = 1,
        Batch = 2,
        /// <summary>
        /// The highest level that gets the ad buttons; only NotConnected is above it.
        /// </summary>
        Error = 4,
    }

}

namespace PIG.Views
{
    /// <summary>
    ///  Enum to determine <see cref="PIGDialogs"/> Style
    /// </summary>
    public enum PIGDialogStyle {
        /// <summary>
        /// None is -1, so an unset value of zero shows a warning window.
        /// </summary>
        None = -1,
        /// <summary>
        /// Shows warning window
        /// </summary>
        Warning = 0,
        /// <summary>
        /// Shows error window
        /// </summary>
        Error = 1,
        /// <summary>
        /// Shows information window
        /// </summary>
        Information = 2,
        /// <summary>
        /// Shows question window
        /// </summary>
        Question = 3,
        /// <summary>
        /// Shows success window
        /// </summary>
        Success = 4
    }

}
