using Plugin.Enums;

namespace Plugin.App.Models.SailPlay
{
    /// <summary>
    /// Тег пользователя SailPlay
    /// </summary>
    public class TagModel
    {
        /// <summary>
        /// Значение тега
        /// </summary>
        public string TagValue { get; set; }

        /// <summary>
        /// Категория тега
        /// </summary>
        public TagCategoryName TagCategory { get; set; }
    }
}
