namespace ZalriLia.Lib.Models.MasterData
{
    /// <summary>
    /// One device parameter: Index locates it in the structure, and ValueSize gives the byte length
    /// for array types.
    /// </summary>
    public interface IDataType : IF2xp, IBaseDataType, IConvertData
    {
        string Name { get; set; }

        int Index { get; set; }

        /// <summary>
        /// Get SIZE for data array type
        /// </summary>
        int ValueSize { get; set; }

        /// <summary>
        /// forceChange lets a write go through even when the bytes are unchanged.
        /// </summary>
        void SetValue(byte[] value, bool forceChange);

        /// <summary>
        /// Update current index
        /// </summary>
        /// <param name="Index"></param>
        void SetIndex(int Index);

        /// <summary>
        /// Restituisce la lista dei dati permessi
        /// </summary>
        IValuesCollection AllowedValuesList { get; }

        /// <summary>
        /// Aggiunge a DataType valori permessi
        /// </summary>
        /// <param name="allowedData"></param>
        void SetAllowedData(IValuesCollection allowedData);

        /// <summary>
        /// Restituisce l'unità di misura
        /// </summary>
        IUnitOfMeasure UnitOfMeasure { get; }

        /// <summary>
        /// Restituisce il valore minimo del dato
        /// </summary>
        int? MinValue { get; }

        /// <summary>
        /// Restituisce il valore massimo del dato
        /// </summary>
        int? MaxValue { get; }


        /// <summary>
        /// MinValue, MaxValue and DefaultValue are null when the parameter has no limit or default.
        /// </summary>
        int? DefaultValue { get; }
    }
}
