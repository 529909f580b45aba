namespace ZalriLia.Lib.Models.Devices
{
    /// <summary>
    /// Mobile version depends on structure model and version of structure
    /// </summary>
    public struct StructureModelMobileVersion
    {
        /// <summary>
        /// This Model can be unique mobile version for Model and Struct versions
        /// </summary>
        public string Key => $"{this.FamilyId}.{this.StructVersion}";

        /// <summary>
        /// Model identifier
        /// </summary>
        public byte FamilyId { get; private set; }

        /// <summary>
        /// Struct version
        /// </summary>
        public byte StructVersion { get; private set; }

        /// <summary>
        /// Mobile version
        /// </summary>
        public ushort MobileVersion { get; private set; }

        /// <summary>
        /// Unique Model for model, struct v, mobile v
        /// </summary>
        /// <param name="familyId"></param>
        /// <param name="structVersion"></param>
        /// <param name="mobileVersion"></param>
        public StructureModelMobileVersion(byte familyId, byte structVersion, ushort mobileVersion)
        {
            // Key joins FamilyId and StructVersion with a dot; for example FamilyId 3 and
            // StructVersion 7 give "3.7". MobileVersion is not part of the key.
            this.FamilyId = familyId;
            this.StructVersion = structVersion;
            this.MobileVersion = mobileVersion;
        }
    }
}
