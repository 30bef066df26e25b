// Stand-in for the Unity engine (not rebuilt here): web forms and the old WWW download.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mimeType)> fields = new List<(string, byte[], string, string)>();
        bool multipart;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            fields.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
            multipart = true;
        }

        internal byte[] Body(out string contentType)
        {
            var body = new MemoryStream();
            void Write(string text) { byte[] bytes = Encoding.UTF8.GetBytes(text); body.Write(bytes, 0, bytes.Length); }
            if (!multipart)
            {
                contentType = "application/x-www-form-urlencoded";
                for (int i = 0; i < fields.Count; i++)
                    Write((i > 0 ? "&" : "") + WebUtility.UrlEncode(fields[i].name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(fields[i].data)));
                return body.ToArray();
            }
            string boundary = Guid.NewGuid().ToString("N");
            contentType = "multipart/form-data; boundary=" + boundary;
            foreach (var field in fields)
            {
                Write($"--{boundary}\r\nContent-Disposition: form-data; name=\"{field.name}\"");
                Write(field.fileName != null ? $"; filename=\"{field.fileName}\"\r\nContent-Type: {field.mimeType}\r\n\r\n" : "\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n");
                body.Write(field.data, 0, field.data.Length);
                Write("\r\n");
            }
            Write($"--{boundary}--\r\n");
            return body.ToArray();
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public override bool keepWaiting => !request.done;
        public byte[] bytes => request.downloadHandler.data;

        public void Dispose() => request.Dispose();
    }
}
