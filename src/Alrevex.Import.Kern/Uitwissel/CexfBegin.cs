using System.Text.Json;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Beoordeelt het begin van een bestand voor <see cref="UitwisselLezer.Herkent(string)"/>: herkend is een
/// wortelobject waarvan <c>format</c> de tekst <c>"cexf"</c> is.
/// </summary>
internal sealed class CexfBegin
{
    /// <summary>Of het eerste token een object opent.</summary>
    public bool wortelIsObject;

    /// <summary>Of het vorige token de naam <c>format</c> op het hoogste niveau was.</summary>
    public bool opFormat;

    /// <summary>Het oordeel; <see langword="null"/> zolang het nog niet valt.</summary>
    public bool? herkend;

    /// <summary>Verwerkt één token; <see langword="false"/> zodra het oordeel gevallen is.</summary>
    public bool Beoordeel(ref Utf8JsonReader lezer, long offset)
    {
        if (lezer.CurrentDepth == 0)
        {
            if (lezer.TokenType == JsonTokenType.StartObject)
            {
                wortelIsObject = true;
                return true;
            }

            // Een andere wortel, of het einde van het wortelobject zonder format.
            herkend = false;
            return false;
        }

        if (!wortelIsObject || lezer.CurrentDepth != 1)
        {
            return true;
        }

        if (opFormat)
        {
            herkend = lezer.TokenType == JsonTokenType.String && lezer.ValueTextEquals("cexf"u8);
            return false;
        }

        opFormat = lezer.TokenType == JsonTokenType.PropertyName && lezer.ValueTextEquals("format"u8);
        return true;
    }
}
