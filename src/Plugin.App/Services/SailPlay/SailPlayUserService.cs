/*
 * Adapts SailPlayClient calls to ISailPlayUserService. Lookups by phone or card pass straight
 * through. Category tags are wrapped as TagModel objects carrying the requested category. Tag
 * queries narrow a list the caller supplies down to the values the user already has. Tag changes
 * go through Check, which turns any response status other than Done into an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Plugin.App.Interfaces;
using Plugin.App.Models.SailPlay;
using Plugin.Enums;

namespace Plugin.App.Services.SailPlay;

/// <summary>
/// Сервис работы с пользователем SailPlay
/// </summary>
public sealed class SailPlayUserService : ISailPlayUserService
{
    private readonly SailPlayClient _client;

    public SailPlayUserService(SailPlayClient client)
    {
        _client = client;
    }

    public UserData GetUserDataByPhone(string phone) => _client.GetUserInfoByPhone(phone);

    public UserData GetUserData(string card) => _client.GetUserInfoByCard(card);

    public IEnumerable<TagModel> GetCategoryTags(TagCategoryName category)
    {
        // category.ToString() sends the enum member name, so TagCategoryName.Manual asks the
        // client for category "Manual".
        return _client.GetCategoryTags(category.ToString()).Select(tag => new TagModel { TagValue = tag, TagCategory = category });
    }

    public IEnumerable<TagModel> GetTagsByPhone(string phone, List<TagModel> tags) => UserTags(phone, null, tags);

    public IEnumerable<TagModel> GetTags(string card, List<TagModel> tags) => UserTags(null, card, tags);

    public void AddTagsToUser(List<string> tags, string phone, string card) => Check(_client.AddUserTags(tags, phone, card));

    public void RemoveTagsFromUser(List<string> tags, string phone, string card) => Check(_client.RemoveUserTags(tags, phone, card));

    /// <summary>
    /// Any status other than ResponceStatus.Done raises InvalidOperationException with the response
    /// Message as its text.
    /// </summary>
    private static void Check(Response answer)
    {
        if (answer.Status != ResponceStatus.Done)
            throw new InvalidOperationException(answer.Message);
    }

    private IEnumerable<TagModel> UserTags(string phone, string card, List<TagModel> tags)
    {
        var userTags = _client.GetUserTags(phone, card);
        // The user's tags are fetched when the method is called, but the Where runs only when the
        // result is enumerated. The result keeps the caller's order and TagModel instances. For
        // example, tags [A, B] and user tags [B] give [B].
        return tags.Where(tag => userTags.Contains(tag.TagValue));
    }
}
