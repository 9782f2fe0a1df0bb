// Stand-in of TMPro.TMP_Text, TextMeshProUGUI, TMP_TextInfo, TMP_LinkInfo and TMP_TextUtilities (TextMeshPro's API)
// for running the scripts under plain .NET. No mesh is built: sizes are estimated from the text, and
// <link="id"> tags are parsed when rich text is on.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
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

        /// <summary>TextMeshPro's default font size, in points.</summary>
        private const float FontSize = 36f;

        private string content = "";
        private bool rich = true;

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
                    widest = Mathf.Max(widest, line.Length * FontSize * 0.5f);
                }
                return widest;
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
            foreach (Match tag in Tag.Matches(source))
            {
                string body = tag.Groups[2].Value;
                if (tag.Groups[1].Value != "/" && body.StartsWith("link", StringComparison.OrdinalIgnoreCase))
                {
                    string id = body.Length > 4 && body[4] == '=' ? body.Substring(5).Trim().Trim('"', '\'') : "";
                    links.Add(new TMP_LinkInfo { linkId = id });
                }
            }
            visibleText = Tag.Replace(source, "");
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
