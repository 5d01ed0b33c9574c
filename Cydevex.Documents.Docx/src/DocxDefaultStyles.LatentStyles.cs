namespace Cydevex.Documents.Docx
{
    public static partial class DocxDefaultStyles
    {
        /// <summary>
        /// Latent styles for the built-in styles: unlocked, priority 99 and shown by default; the
        /// normal and heading styles are primary, and the hidden defaults appear when used.
        /// </summary>
        public static DocumentFormat.OpenXml.Wordprocessing.LatentStyles GenerateLatentStyles()
        {
            // Count is the number of built-in styles that Word knows; the defaults apply to those
            // not listed below.
            var latentStyles = new DocumentFormat.OpenXml.Wordprocessing.LatentStyles
            {
                DefaultLockedState = false,
                DefaultUiPriority = 99,
                DefaultSemiHidden = false,
                DefaultUnhideWhenUsed = false,
                DefaultPrimaryStyle = false,
                Count = 376,
            };
            latentStyles.Append(new DocumentFormat.OpenXml.Wordprocessing.LatentStyleExceptionInfo { Name = "Normal", UiPriority = 0, PrimaryStyle = true });
            for (var i = 1; i <= 9; i++)
            {
                // Only "heading 1" is shown before use, as in Word's own template.
                latentStyles.Append(new DocumentFormat.OpenXml.Wordprocessing.LatentStyleExceptionInfo
                {
                    Name = $"heading {i}",
                    UiPriority = 9,
                    SemiHidden = i > 1,
                    UnhideWhenUsed = i > 1,
                    PrimaryStyle = true,
                });
            }
            latentStyles.Append(new DocumentFormat.OpenXml.Wordprocessing.LatentStyleExceptionInfo { Name = "Default Paragraph Font", UiPriority = 1, SemiHidden = true, UnhideWhenUsed = true });
            latentStyles.Append(new DocumentFormat.OpenXml.Wordprocessing.LatentStyleExceptionInfo { Name = "Normal Table", SemiHidden = true, UnhideWhenUsed = true });
            latentStyles.Append(new DocumentFormat.OpenXml.Wordprocessing.LatentStyleExceptionInfo { Name = "No List", SemiHidden = true, UnhideWhenUsed = true });
            return latentStyles;
        }
    }
}
