// Stand-in for Unity's WWWForm (fields and files sent as multipart/form-data), not the real engine.
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<(string field, string value, byte[] data, string fileName, string mimeType)> parts = new List<(string, string, byte[], string, string)>();

		public void AddField(string fieldName, string value)
		{
			parts.Add((fieldName, value ?? string.Empty, null, null, null));
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			parts.Add((fieldName, null, contents, fileName, mimeType));
		}

		internal HttpContent Content()
		{
			// Always multipart here; Unity sends a form that holds no binary data as
			// application/x-www-form-urlencoded instead.
			var content = new MultipartFormDataContent();
			foreach (var part in parts)
			{
				if (part.data == null)
				{
					content.Add(new StringContent(part.value), part.field);
					continue;
				}
				var file = new ByteArrayContent(part.data);
				file.Headers.ContentType = new MediaTypeHeaderValue(part.mimeType ?? "application/octet-stream");
				content.Add(file, part.field, part.fileName ?? part.field);
			}
			return content;
		}
	}
}
