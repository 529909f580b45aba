namespace ZalriLia.App.Helpers
{
    /// <summary>
    /// None is 2, so the default value of this enum is Selected.
    /// </summary>
    public enum SVGImageButtonType
    {
        /// <summary>
        /// SelectedType
        /// </summary>
        Selected = 0,
        /// <summary>
        /// UnselectedType
        /// </summary>
        Unselected = 1,
        /// <summary>
        /// None
        /// </summary>
        None = 2
    }
}
