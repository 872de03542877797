using System.Text.Json;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Beoordeelt het begin van een bestand voor <see cref="UitwisselLezer.Herkent(string)"/>: herkend is een
/// wortelobject waarvan <c>format</c> de tekst <c>"cexf"</c> is.
/// </summary>
internal sealed class CexfBegin
{
    /// <summary>Of het eerste token een object opent.</summary>
    public bool WortelIsObject;

    /// <summary>Of het vorige token de naam <c>format</c> op het hoogste niveau was.</summary>
    public bool OpFormat;

    /// <summary>Het oordeel; <see langword="null"/> zolang het nog niet valt.</summary>
    public bool? Herkend;

    /// <summary>Verwerkt één token; <see langword="false"/> zodra het oordeel gevallen is.</summary>
    public bool Beoordeel(ref Utf8JsonReader lezer, long offset)
    {
        if (lezer.CurrentDepth == 0)
        {
            if (lezer.TokenType == JsonTokenType.StartObject)
            {
                WortelIsObject = true;
                return true;
            }

            // Een andere wortel, of het einde van het wortelobject zonder format.
            Herkend = false;
            return false;
        }

        // Tokens inside nested values are skipped, so a format property below the top level never
        // counts.
        if (!WortelIsObject || lezer.CurrentDepth != 1)
        {
            return true;
        }

        if (OpFormat)
        {
            // Only the token straight after the top-level format name decides. A non-string value
            // or any other text rejects the file.
            Herkend = lezer.TokenType == JsonTokenType.String && lezer.ValueTextEquals("cexf"u8);
            return false;
        }

        // This is reset on every top-level token, so it holds only for the token right after the
        // name.
        OpFormat = lezer.TokenType == JsonTokenType.PropertyName && lezer.ValueTextEquals("format"u8);
        return true;
    }
}
