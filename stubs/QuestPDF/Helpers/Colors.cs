// Stand-in of the QuestPDF library (laying out and drawing with PDFsharp) for running the scripts under plain .NET.
using QuestPDF.Infrastructure;

namespace QuestPDF.Helpers
{
    /// <summary>The Material palette colours the scripts use.</summary>
    public static class Colors
    {
        public static readonly Color White = Color.FromHex("#FFFFFF");

        public static class Grey
        {
            public static readonly Color Medium = Color.FromHex("#9E9E9E");
            public static readonly Color Darken2 = Color.FromHex("#616161");
        }
    }
}
