namespace Filemanager {
    /// <summary>
    /// Enumerator to specify platform type of family document
    /// </summary>
    public enum PlatformType {
        /// <summary>
        /// Unknown sits after the known values rather than at zero, so zero means x86.
        /// </summary>
        x86 = 0,
        x64 = 1,
        Unknown = 2,
    }

    /// <summary>
    /// Enumerator to specify work sharing mode of family document
    /// </summary>
    public enum WorkSharingMode {
        /// <summary>
        /// Zero means work sharing is not enabled, which is the default of an unset value.
        /// </summary>
        NotEnabled = 0,
        Local = 1,
        Central = 2,
        Unknown = 3,
    }

    /// <summary>
    /// Enumerator to categorize product type of family document
    /// </summary>
    public enum ProductType {
        /// <summary>
        /// Zero means Architecture, the default of an unset value.
        /// </summary>
        Architecture = 0,
        Structure = 1,
        MEP = 2,
        Unknown = 3
    }

    /// <summary>
    /// Enumerator to categorize document type
    /// </summary>
    public enum DocumentType {
        /// <summary>
        /// Zero means Project, the default of an unset value.
        /// </summary>
        Project = 0,
        Family = 1,
        ProjectTemplate = 2,
        FamilyTemplate = 3,
        Unknown = 4
    }
}

namespace PIG.Controls {
    /// <summary>
    /// Enumerator to categorize cause of "can't be processed state" in batch
    /// </summary>
    public enum CantBeProcessedCause {
        /// <summary>
        /// Zero is WillBeProcessed; a value above zero marks a file the batch cannot process.
        /// </summary>
        Unknown = -1,
        WillBeProcessed = 0,
        ReadOnlyFile = 1,
        SavedInPreviousVersion = 2,
        SavedInLaterVersion = 3,
        RevitVersionCouldntBeObtained = 4,
        FileVersionCouldntBeObtained = 5,
    }
}
