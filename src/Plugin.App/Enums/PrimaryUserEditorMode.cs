namespace Plugin.Enums
{
    /// <summary>
    /// Режим формы основного пользователя
    /// </summary>
    public enum PrimaryUserEditorMode
    {
        /// <summary>
        /// Регистрация пользователя
        /// </summary>
        Registration,

        /// <summary>
        /// Новая карта пользователя
        /// </summary>
        NewCard
    }
}
