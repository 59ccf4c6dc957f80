/*
 * Defines the JSON request and response shapes for the listInApps and updateUserLastSeenInApp
 * calls, mapped by Newtonsoft attribute names. Nullable field types let missing or null JSON
 * values stay null instead of becoming zero or false.
 */
#region Usings
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;
#endregion

namespace BelviRen.Social.Network.Api.Inapp.Dto
{
    public class InAppMessageListRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")] public string TimeZoneId;
        [JsonProperty("resolution")] public string Resolution;
    }

    public class InAppMessageResponse
    {
        /// <summary>
        /// Null when the JSON has no list property, so callers must check before iterating.
        /// </summary>
        [JsonProperty("list")] public List<InAppMessage> List;
    }

    public class InAppMessageActionParam
    {
        [JsonProperty("value")] public string Value;
        [JsonProperty("key")] public string Key;
    }

    public class UserLastSeenInAppRequest : BaseRequest
    {
        [JsonProperty("timeZoneId")] public string TimeZoneId;
        [JsonProperty("lastSeenTimestamp")] public long? LastSeenTimestamp;
    }

    public class InAppMessage
    {
        [JsonProperty("resourceType")] public string ResourceType;
        /// <summary>
        /// Element type is int?, so individual JSON nulls in the array are kept as null entries.
        /// </summary>
        [JsonProperty("filterParamValues")] public List<int?> FilterParamValues;
        [JsonProperty("actionParams")] public List<InAppMessageActionParam> ActionParams;
        [JsonProperty("resourceLocation")] public string ResourceLocation;
        [JsonProperty("endTimeMillisUtc")] public long? EndTimeMillisUtc;
        [JsonProperty("filterParamNames")] public List<string> FilterParamNames;
        [JsonProperty("startTimeMillisUtc")] public long? StartTimeMillisUtc;
        [JsonProperty("appearanceType")] public string AppearanceType;
        [JsonProperty("action")] public string Action;
        [JsonProperty("appearanceLocation")] public string AppearanceLocation;
        [JsonProperty("useClientTimeZone")] public bool? UseClientTimeZone;
        [JsonProperty("id")] public int? Id;
    }
}
