using System;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json;

namespace BelviRen.Network
{
    /// <summary>
    /// Writes each property marked FormProperty that has a value as one part of a multipart form;
    /// replies are read as JSON.
    /// </summary>
    public class FormSerializer : IFormSerializer
    {
        public T Deserialize<T>(string strData)
        {
            return JsonConvert.DeserializeObject<T>(strData);
        }

        public HttpContent SerializeContent(object dto)
        {
            var content = new MultipartFormDataContent();
            foreach (var property in dto.GetType().GetRuntimeProperties())
            {
                var attribute = property.GetCustomAttribute<FormPropertyAttribute>();
                var value = attribute == null ? null : property.GetValue(dto);
                if (value == null)
                    continue;
                var part = (HttpContent)Activator.CreateInstance(attribute.ContentType, value);
                if (attribute.FileName == null)
                    content.Add(part, attribute.Name);
                else
                    content.Add(part, attribute.Name, attribute.FileName);
            }
            return content;
        }
    }
}
