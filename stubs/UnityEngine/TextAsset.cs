// Stand-in for Unity's TextAsset: text (and its bytes) loaded from a Resources file or made by the host.
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Keeps text or raw bytes; text from bytes is decoded once as UTF-8 on first read, dropping a
    /// leading byte-order mark.
    /// </summary>
    public class TextAsset : Object
    {
        readonly byte[] data;
        string content;

        public TextAsset(string text)
        {
            content = text ?? "";
            data = Encoding.UTF8.GetBytes(content);
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text
        {
            get
            {
                if (content == null)
                {
                    content = new UTF8Encoding(false).GetString(data);
                    if (content.Length > 0 && content[0] == '\uFEFF')
                    {
                        content = content.Substring(1);
                    }
                }
                return content;
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
