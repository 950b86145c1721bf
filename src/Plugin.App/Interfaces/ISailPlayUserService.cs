using System.Collections.Generic;
using Clients.SailPlay.Models;
using Plugin.App.Models.SailPlay;
using Plugin.Enums;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис работы с пользователем SailPlay
    /// </summary>
    public interface ISailPlayUserService
    {
        /// <summary>
        /// Данные пользователя по номеру телефона
        /// </summary>
        UserData GetUserDataByPhone(string phone);

        /// <summary>
        /// Данные пользователя по номеру карты
        /// </summary>
        UserData GetUserData(string card);

        /// <summary>
        /// Теги категории
        /// </summary>
        IEnumerable<TagModel> GetCategoryTags(TagCategoryName category);

        /// <summary>
        /// Теги пользователя (по телефону) из переданных
        /// </summary>
        IEnumerable<TagModel> GetTagsByPhone(string phone, List<TagModel> tags);

        /// <summary>
        /// Теги пользователя (по карте) из переданных
        /// </summary>
        IEnumerable<TagModel> GetTags(string card, List<TagModel> tags);

        /// <summary>
        /// Добавить теги пользователю; исключение, если SailPlay не принял изменение
        /// </summary>
        void AddTagsToUser(List<string> tags, string phone, string card);

        /// <summary>
        /// Удалить теги пользователя; исключение, если SailPlay не принял изменение
        /// </summary>
        void RemoveTagsFromUser(List<string> tags, string phone, string card);
    }
}
