/*
 * Holds one prompt piece's text, element type and integer value.
 */
using System;

namespace Cydevex.Voices.MS
{
  internal class PromptElement
  {
    public string Text { get; set; }

    public ElementType Type { get; set; }

    public int Value { get; set; }

  }
}
