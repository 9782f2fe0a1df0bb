// Stand-in of TMPro.TMP_Text, TextMeshProUGUI, TMP_TextInfo, TMP_LinkInfo and TMP_TextUtilities (TextMeshPro's API)
// for running the scripts under plain .NET. No mesh is built: sizes are estimated from the text, and
// <link="id"> tags are parsed when rich text is on.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        /// <summary>Index of the link's first visible character and its length, tags not counted.</summary>
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        internal string linkId;

        public string GetLinkID() => linkId ?? "";
    }

    public class TMP_TextInfo
    {
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = Array.Empty<TMP_LinkInfo>();
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex Tag = new Regex(@"<(/?)([a-zA-Z#][^<>]*)>", RegexOptions.Compiled);

        private string content = "";
        private bool rich = true;
        private float size = 36f;

        [NonSerialized] private TMP_TextInfo info;
        [NonSerialized] private string parsedText;
        [NonSerialized] private bool parsedRich;
        [NonSerialized] private string visibleText = "";

        public virtual string text
        {
            get => content;
            set => content = value;
        }

        public bool richText
        {
            get => rich;
            set => rich = value;
        }

        public float fontSize
        {
            get => size;
            set => size = value;
        }

        /// <summary>Refreshed from the text whenever the text or richText changed since the last read.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                Parse();
                return info;
            }
        }

        /// <summary>An estimate: the longest line at about half an em a character.</summary>
        public float preferredWidth
        {
            get
            {
                Parse();
                float widest = 0f;
                foreach (string line in visibleText.Split('\n'))
                {
                    widest = Mathf.Max(widest, line.Length * size * 0.5f);
                }
                return widest;
            }
        }

        /// <summary>An estimate: each line 1.2 em high.</summary>
        public float preferredHeight
        {
            get
            {
                Parse();
                return visibleText.Length == 0 ? 0f : visibleText.Split('\n').Length * size * 1.2f;
            }
        }

        private void Parse()
        {
            if (info != null && ReferenceEquals(parsedText, content) && parsedRich == rich)
            {
                return;
            }
            parsedText = content;
            parsedRich = rich;
            info = new TMP_TextInfo();
            string source = content ?? "";
            if (!rich)
            {
                visibleText = source;
                return;
            }

            var links = new List<TMP_LinkInfo>();
            var visible = new StringBuilder();
            int open = -1;
            int last = 0;
            foreach (Match tag in Tag.Matches(source))
            {
                visible.Append(source, last, tag.Index - last);
                last = tag.Index + tag.Length;
                string body = tag.Groups[2].Value;
                bool closing = tag.Groups[1].Value == "/";
                if (!closing && body.StartsWith("link", StringComparison.OrdinalIgnoreCase))
                {
                    string id = body.Length > 4 && body[4] == '=' ? body.Substring(5).Trim().Trim('"', '\'') : "";
                    links.Add(new TMP_LinkInfo
                    {
                        linkTextfirstCharacterIndex = visible.Length,
                        linkId = id
                    });
                    open = links.Count - 1;
                }
                else if (closing && body.Equals("link", StringComparison.OrdinalIgnoreCase) && open >= 0)
                {
                    TMP_LinkInfo link = links[open];
                    link.linkTextLength = visible.Length - link.linkTextfirstCharacterIndex;
                    links[open] = link;
                    open = -1;
                }
            }
            visible.Append(source, last, source.Length - last);
            if (open >= 0)
            {
                TMP_LinkInfo link = links[open];
                link.linkTextLength = visible.Length - link.linkTextfirstCharacterIndex;
                links[open] = link;
            }
            visibleText = visible.ToString();
            info.linkCount = links.Count;
            info.linkInfo = links.ToArray();
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        /// <summary>With no glyph layout here: the first link of the text when the position lies inside the
        /// text's rectangle in world space (screen space for an overlay canvas), else -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text == null || text.textInfo.linkCount == 0)
            {
                return -1;
            }
            var corners = new Vector3[4];
            text.rectTransform.GetWorldCorners(corners);
            bool inside = position.x >= corners[0].x && position.x <= corners[2].x
                          && position.y >= corners[0].y && position.y <= corners[2].y;
            return inside ? 0 : -1;
        }
    }
}
