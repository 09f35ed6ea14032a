// Stand-in for the water supply department's web service: the cipher, the form bodies the app posts and the JSON answers it reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace WaterBillingService
{
    /// <summary>AES-CBC with Key = SHA256 and IV = MD5 of the shared cipher key, Base64 text: the app's Encrypt/Decrypt.</summary>
    public sealed class Cipher
    {
        readonly byte[] key, iv;

        public Cipher(string secret)
        {
            var bytes = Encoding.UTF8.GetBytes(secret ?? "");
            key = SHA256.HashData(bytes);
            iv = MD5.HashData(bytes);
        }

        public string Encrypt(string plain)
        {
            if (string.IsNullOrEmpty(plain)) return "";
            using var aes = Aes.Create();
            aes.Key = key;
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), iv, PaddingMode.PKCS7));
        }

        public string Decrypt(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return "";
            try
            {
                using var aes = Aes.Create();
                aes.Key = key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text.Trim()), iv, PaddingMode.PKCS7));
            }
            catch (Exception) { return ""; }
        }
    }

    /// <summary>A request body as the app writes it: name=UrlEncode(Encrypt(value)) pairs, sometimes after a leading '&amp;' or with "name= value".</summary>
    public sealed class Form
    {
        readonly Dictionary<string, string> raw = new(StringComparer.OrdinalIgnoreCase);
        readonly Cipher cipher;

        public Form(string body, Cipher cipher)
        {
            this.cipher = cipher;
            foreach (var pair in body.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                var name = WebUtility.UrlDecode(eq < 0 ? pair : pair[..eq]).Trim();
                raw[name] = eq < 0 ? "" : WebUtility.UrlDecode(pair[(eq + 1)..]).Trim();
            }
        }

        public IEnumerable<string> Names => raw.Keys;

        /// <summary>A value sent without encryption (photos, documents).</summary>
        public string Raw(string name) => raw.TryGetValue(name, out var value) ? value : "";

        public string this[string name] => cipher.Decrypt(Raw(name)).Trim();
    }

    /// <summary>One answer: {"key":[rows]}, every value encrypted except leakage_photo; a message is a single Column1 row.</summary>
    public sealed class Answer
    {
        readonly string key;
        readonly List<Dictionary<string, string>> rows;

        public Answer(string key, IEnumerable<Dictionary<string, string>> rows)
        {
            this.key = key;
            this.rows = rows.ToList();
        }

        public static Answer Message(string key, string text) => new(key, new[] { new Dictionary<string, string> { ["Column1"] = text } });

        public byte[] ToJson(Cipher cipher)
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                writer.WriteStartObject();
                writer.WriteStartArray(key);
                foreach (var row in rows)
                {
                    writer.WriteStartObject();
                    foreach (var (name, value) in row) writer.WriteString(name, name == "leakage_photo" ? value : cipher.Encrypt(value));
                    writer.WriteEndObject();
                }
                writer.WriteEndArray();
                writer.WriteEndObject();
            }
            return stream.ToArray();
        }
    }
}
