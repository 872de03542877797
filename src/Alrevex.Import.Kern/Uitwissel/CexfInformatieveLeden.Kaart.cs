using System.Text.Json.Nodes;

namespace Alrevex.Import.Uitwissel;

/// <summary>De kaarthelft van het saneren: de informatieve leden van één kaart, haar notities, bron en parameters.</summary>
internal static partial class CexfInformatieveLeden
{
	/// <summary>
	/// Saneert de informatieve leden van <paramref name="kaart"/>: wat leeg of ongeldig is gaat weg en komt in
	/// <paramref name="weg"/>, per notitie in <paramref name="notities"/>.
	/// </summary>
	/// <returns>Of de kaart stil (zonder vermelding) gewijzigd is.</returns>
	public static bool SaneerKaart(JsonObject kaart, string? subjectKind, List<string> weg, List<List<string>> notities)
	{
		Tekst(kaart, "label", "label", weg);
		Tekst(kaart, "frame", "frame", weg, CexfKaders.Alle.Contains);
		// Register form means lowercase ASCII letters and digits in non-empty hyphen-separated
		// parts: "abc-2" passes, while "Abc" and "a--b" fail.
		foreach (var naam in new[] { "zodiacSystem", "ayanamsa", "houseSystem", "lunarNode", "blackMoon" })
			Tekst(kaart, naam, naam, weg, HeeftRegisterVorm);

		if (kaart["time"] is JsonObject tijd)
		{
			foreach (var naam in new[] { "timeZone", "standard", "sourceCalendar" })
				Tekst(tijd, naam, "time." + naam, weg);
			if (tijd.TryGetPropertyValue("unknown", out var onbekend) && !IsBoolean(onbekend))
				Verwijder(tijd, "unknown", "time.unknown", weg);
		}

		if (kaart["location"] is JsonObject plaats)
		{
			foreach (var naam in new[] { "placeName", "country", "countryCode", "region" })
				Tekst(plaats, naam, "location." + naam, weg);
			if (plaats.TryGetPropertyValue("altitude", out var hoogte) && !IsGetal(hoogte))
				Verwijder(plaats, "altitude", "location.altitude", weg);
		}

		if (kaart["notes"] is JsonArray reeks)
			foreach (var notitie in reeks.OfType<JsonObject>())
				notities.Add(SaneerNotitie(notitie));

		// A JSON null source is left in place; only a non-null source is checked.
		if (kaart.TryGetPropertyValue("source", out var bron) && bron is not null)
			SaneerBron(kaart, bron, weg);

		Uitbreidingen(kaart, weg);
		// Unlike extensions, a non-object modifierExtensions is kept.
		Uitbreidingen(kaart, weg, "modifierExtensions");

		// The only silent change is a parameter rewritten to text in SaneerParameters, so without
		// parameters the result is false.
		if (!kaart.TryGetPropertyValue("parameters", out var parameters))
			return false;
		if (parameters is not JsonObject jo)
		{
			Verwijder(kaart, "parameters", "parameters", weg);
			return false;
		}

		string type = kaart["type"] is JsonValue t && t.TryGetValue(out string? soort) ? soort : string.Empty;
		// A sequence that is not an integer gives null, so the question rule then depends on the
		// type alone.
		int? volgnummer = kaart["sequence"] is JsonValue v && UitwisselLezer.ProbeerGeheelTekst(v.ToJsonString(), out int geheel)
			? geheel
			: null;
		return SaneerParameters(jo, type, volgnummer, subjectKind, weg);
	}
}
