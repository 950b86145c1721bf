namespace Plugin.Enums
{
    /// <summary>
    /// Категория тегов SailPlay
    /// </summary>
    public enum TagCategoryName
    {
        /// <summary>
        /// Теги, назначаемые вручную
        /// </summary>
        Manual
    }
}
