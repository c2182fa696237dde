using System;
using System.Collections.Generic;

namespace PritaRen.Core
{
    /// <summary>
    /// The colours a model can take, and the theme that goes with each.
    /// </summary>
    public static class ThemeColorHelper
    {
        /// <summary>
        /// Model colours in the order the colour picker shows them; the first is the default.
        /// </summary>
        public static readonly IReadOnlyList<string> ColorsHexOrdered = new[]
        {
            "#CC5500",
            "#C62828",
            "#2E7D32",
            "#1565C0",
            "#6A1B9A",
            "#F9A825",
        };

        public static string GetDefaultModelColorHex()
        {
            return ColorsHexOrdered[0];
        }

        /// <summary>
        /// The theme for a model colour. The default colour (and any colour not in the list) uses
        /// the base theme; the theme of the colour at index n is the n-th style after the base
        /// theme, in resource id order.
        /// </summary>
        public static int GetResourceId(this int baseThemeId, string colorHex)
        {
            int index = -1;
            for (int i = 0; i < ColorsHexOrdered.Count; i++)
            {
                if (string.Equals(ColorsHexOrdered[i], colorHex, StringComparison.OrdinalIgnoreCase))
                {
                    index = i;
                    break;
                }
            }
            return index <= 0 ? baseThemeId : baseThemeId + index;
        }
    }
}
