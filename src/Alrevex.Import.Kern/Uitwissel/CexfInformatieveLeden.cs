/*
 * Sanitizes JSON records in place by removing members whose values have the wrong shape, inserting
 * a "?" placeholder where a required name is missing or invalid, and recording each touched
 * member's dotted path. The entry points for maps and subjects create a CexfSanering, pass its
 * path lists to small helpers such as Tekst, GeheelOfNull and Verwijder, and finally set Gewijzigd
 * from whether any path was recorded. Subject sanitizing walks the charts array and collects one
 * path list and one notes list per entry. Parameter sanitizing can also rewrite values without
 * recording a path, and that is reported back as a silent change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Saneert de informatieve leden van een record volgens de specificatie:
/// 
/// - Ontbreekt een naam die de specificatie verplicht stelt? Voeg de plaatshouder in en noteer de wijziging.
/// - Heeft een eenvoudig lid een ongeldige waarde? Verwijder het en noteer de wijziging.
/// - Zit er een parameter in die voor het kaarttype niet gebruikt wordt? Verwijder hem en noteer de wijziging.
/// </summary>
internal static partial class CexfInformatieveLeden
{
	/// <summary>
	/// Written in place of a required name that is absent or not usable text, e.g. a displayName of
	/// "   " becomes "?".
	/// </summary>
	public const string NaamPlaatshouder = "?";
	
	#region Simpel
	public static CexfSanering SaneerMap(JsonObject map)
	{
        var sanering = new CexfSanering();
        
        Tekst(map, "name", "name", sanering.Eigen, plaatshouder: true);
        GeheelOfNull(map, "parentId", "parentId", sanering.Eigen);
	    
	    // Only a JSON true or false is kept; a string such as "true" is removed.
	    if (map.TryGetPropertyValue("protected", out var beveiligd) && !IsBoolean(beveiligd))
		    Verwijder(map, "protected", "protected", sanering.Eigen);

	    sanering.Gewijzigd = HeeftVermeldeWijziging(sanering);
	    return sanering;
	}

	/// <summary>
	/// True when the caller passes a silent change or when any own, chart or note path list has at
	/// least one entry.
	/// </summary>
	private static bool HeeftVermeldeWijziging(CexfSanering sanering, bool stil = false) =>
		stil ||
		sanering.Eigen.Count > 0 ||
		sanering.Kaarten.Any(lijst => lijst.Count > 0) ||
		sanering.Notities.Any(kaart => kaart.Any(lijst => lijst.Count > 0));

	public static CexfSanering SaneerSubject(JsonObject subject)
	{
        var sanering = new CexfSanering();

        Tekst(subject, "kind", "kind", sanering.Eigen);
        Tekst(subject, "displayName", "displayName", sanering.Eigen, plaatshouder: true);
        
        if (subject.TryGetPropertyValue("sex", out var geslachtKnoop) && 
	           (!IsTekst(geslachtKnoop, out var geslacht) || 
	            !CexfGeslachten.Alle.Contains(geslacht))
	       )
		    Verwijder(subject, "sex", "sex", sanering.Eigen);
        
        // Simpel.
        Tekst(subject, "givenName", "givenName", sanering.Eigen);
        Tekst(subject, "namePrefix", "namePrefix", sanering.Eigen);
        Tekst(subject, "familyName", "familyName", sanering.Eigen);
        GeheelOfNull(subject, "folderId", "folderId", sanering.Eigen);
        Tekst(subject, "notes", "notes", sanering.Eigen);
        
        Uitbreidingen(subject, sanering.Eigen);
        
        // Kaarten
        string? subjectKind =
	        subject["kind"] 
            is JsonValue waarde 
            && waarde.TryGetValue(out string? kind) 
            ? kind 
            : null;
        
        // Set when parameter values were rewritten without a recorded path, so Gewijzigd still
        // becomes true.
        bool stilGewijzigd = false;
        
        // Kind is read only after Tekst has checked it, so an invalid kind has already been
        // removed and gives null here.
        if (subject["charts"] is JsonArray reeks)
	        foreach (var item in reeks)
	        {
		        var kaart = new List<string>();
		        var notities = new List<List<string>>();

		        if (item is JsonObject o)
			        stilGewijzigd |= SaneerKaart(o, subjectKind, kaart, notities);
		        
		        // Every array entry adds one list, including entries that are not objects, so list
		        // index i matches charts[i].
		        sanering.Kaarten.Add(kaart);
		        sanering.Notities.Add(notities);
	        }
	        
	    sanering.Gewijzigd = HeeftVermeldeWijziging(sanering, stilGewijzigd);
	    
        return sanering;
	}
	
	private static List<string> SaneerNotitie(JsonObject notitie)
	{
		var weg = new List<string>();

		Tekst(notitie, "title", "title", weg);
		Tekst(notitie, "text", "text", weg);
		Tekst(notitie, "format", "format", weg);
		
		// Timestamps must both match the moment pattern and be a valid calendar time; otherwise
		// they are removed.
		foreach (var naam in new[] 
			     {
				     "createdAt", "updatedAt" 
			     })
			Tekst(
				notitie, 
				naam, 
				naam, 
				weg,
				tekst => CexfTijdHelper.VolgtMomentPatroon(tekst) &&
				         CexfTijdHelper.IsGeldigeKalenderTijd(tekst)
			);
			
		
		return weg;
	}

	private static void SaneerBron(JsonObject kaart, JsonNode bron, List<string> weg)
	{
		// A source that is not an object, JSON null included, is dropped whole.
		if (bron is not JsonObject jo)
		{
			Verwijder(kaart, "source", "source", weg);
			return;
		}

		var wegVanBron = new List<string>();
		
		if (jo.TryGetPropertyValue("rating", out var beoordelingKnoop) && 
		    (!IsTekst(beoordelingKnoop, out var beoordeling) || 
		     !CexfBronBeoordelingen.Alle.Contains(beoordeling))
		   )
			Verwijder(jo, "rating", "source.rating", wegVanBron);
		
		Tekst(jo, "text", "source.text", wegVanBron);
		Tekst(jo, "kind", "source.kind", wegVanBron);

		weg.AddRange(wegVanBron);
		
		// If none of the three known members survive, the source itself goes too. For example,
		// {"rating":"x"} with an unknown rating logs "source.rating" and then "source". Other
		// members do not keep the source.
		if (jo.ContainsKey("rating") ||
		    jo.ContainsKey("text") ||
		    jo.ContainsKey("kind"))
			return;
		
		kaart.Remove("source");
		weg.Add("source");
	}

	private static bool SaneerParameters(
		JsonObject parameters,
		string type,
		int? volgnummer,
		string? subjectKind,
		List<string> weg)
	{
		var bewaarden = false;

		// The question counts as used for horary and electional charts, and otherwise only for the
		// first chart (volgnummer 0) of a subject whose kind is horary.
		bool gebruiktVraag = type switch
		{
			"horary" or "electional" => true,
			_ => volgnummer == 0 && subjectKind == "horary"
		};

		// Snapshot taken before any change, so NogGebruikt judges every key against the original
		// values: strings as they are, other nodes as JSON text, and a null node as "null".
		var tekstBeeld = 
			parameters.ToDictionary(
				p => p.Key,
				p => 
					p.Value is JsonValue v &&
					v.TryGetValue(out string? tekst)
						? tekst
						: p.Value?.ToJsonString() ?? "null",
				StringComparer.Ordinal
			);
		
		// Keys are copied to a list because members are replaced or removed inside the loop.
		foreach (var sleutel in parameters.Select(p => p.Key).ToList())
		{
			// Parameters that define the chart type are never checked or changed here.
			if (IsBepalendeParameter(type, sleutel))
				continue;
			
			var knoop = parameters[sleutel];
			
			var isTekst =
				knoop is JsonValue v 
				&& v.TryGetValue(out string? _);
			var alleenWitruimte = 
				isTekst && 
				knoop!.GetValue<string>().All(UitwisselLezer.IsWitruimte);
			
			if (
				!isTekst &&
				RekenparameterSleutels.Contains(sleutel) &&
				NogGebruikt(sleutel)
			)
			{
				// A still-used calculation parameter that is not text is rewritten as its JSON
				// text, e.g. the number 52.1 becomes the string "52.1". No path is recorded, and
				// the change is reported through the return value.
				parameters[sleutel] = knoop?.ToJsonString() ?? "null";
				bewaarden = true;
				continue;
			}
				
			// Text is kept, except a whitespace-only question when the chart uses the question.
			// Every other non-text value reaching the removal below is dropped, including null and
			// calculation parameters no longer used.
			if (isTekst && !(alleenWitruimte && sleutel == "question" && gebruiktVraag))
				continue;

			bool NogGebruikt(string sleutel)
			{
				// houseAnchor has its own usage rule; any other key must be listed for the type
				// and also be in use given the other values.
				return sleutel == "houseAnchor"
					? CexfRekenparameters.GebruiktAnker(type, tekstBeeld)
					: CexfRekenparameters.VoorType(type)
						.Any(p => p.Sleutel == sleutel) &&
					  CexfRekenparameters.Gebruikt(
						  type,
						  tekstBeeld,
						  sleutel
					  );
			};
			
			Verwijder(parameters, sleutel, "parameters." + sleutel, weg);
		}
		
		return bewaarden;
	}

	/// <summary>
	/// Keys returned true here identify the chart itself for that type; unknown types have none.
	/// </summary>
	private static bool IsBepalendeParameter(string type, string sleutel) => type switch
	{
		"harmonic" => sleutel == "number",
		"primary-direction" or
		"minor-progression" or
		"secondary-progression" or
		"tertiary-progression" or
		"solar-arc" or
		"sidereal-minor-progression" => sleutel == "direction" || sleutel == "age",
		"planet-return" => sleutel == "body",
		"profection" => sleutel == "age",
		"ingress" => sleutel == "point",
		
		_ => false
	};
	
	private static readonly HashSet<string> RekenparameterSleutels =
		new(StringComparer.Ordinal)
		{
			"key",
			"method",
			"aspects",
			"latitude",
			"angles",
			"houses",
			"houseAnchor"
		};

	private static void Uitbreidingen(JsonObject record, List<string> weg, string lid = "extensions")
	{
		if (!record.TryGetPropertyValue(lid, out var knoop))
			return;
		
		// Only the default "extensions" member is removed when it is not an object; other member
		// names are left untouched.
		if (knoop is not JsonObject jo)
		{
			if (lid == "extensions")
				Verwijder(record, lid, lid, weg);

			return;
		}
		
		var voorvoegsel = $"{lid}.";
	    
		// Only members whose value is JSON null are removed, each logged with the member name as
		// prefix.
		foreach (var sleutel in jo
			         .Where(item => item.Value == null)
			         .Select(item => item.Key)
			         .ToList())
			Verwijder(jo, sleutel, voorvoegsel + sleutel, weg);
	}
	#endregion
	
	#region Hulp
	// Controlehulp
	private static bool HeeftRegisterVorm(string waarde) =>
		waarde.Split('-')
			.All(deel => 
				deel.Length > 0 &&
				deel.All(c =>
					char.IsAsciiLetterLower(c) ||
					char.IsAsciiDigit(c)
				)
			);
	
	private static bool IsTekst(JsonNode? knoop, out string tekst)
	{
		// An empty or whitespace-only string is treated as not text.
		tekst = string.Empty;
		
		if (knoop is not JsonValue waarde || 
		    !waarde.TryGetValue(out string? str) ||
		    str.All(UitwisselLezer.IsWitruimte))
			return false;

		tekst = str;
		return true;
	}

	private static bool IsBoolean(JsonNode? knoop) =>
		knoop is JsonValue waarde &&
		waarde.GetValueKind() is JsonValueKind.True or JsonValueKind.False;

	/// <summary>
	/// JSON numbers are parsed invariantly; a literal too large for double, such as 1e400, parses
	/// to infinity and is rejected.
	/// </summary>
	private static bool IsGetal(JsonNode? knoop) =>
		knoop is JsonValue waarde &&
		waarde.GetValueKind() == JsonValueKind.Number &&
		double.TryParse(
			waarde.ToJsonString(),
			NumberStyles.Float,
			CultureInfo.InvariantCulture,
			out double getal
		) &&
		!double.IsInfinity(getal) &&
		!double.IsNaN(getal)
		;
	
	private static bool IsGeheel(JsonNode? knoop, int van, int tot) =>
		knoop is JsonValue waarde &&
		waarde.GetValueKind() == JsonValueKind.Number &&
		UitwisselLezer.ProbeerGeheelTekst(
			waarde.ToJsonString(), 
			out int geheel
		) &&
		geheel >= van &&
		geheel <= tot;

	// Saneerhulp
	private static void GeheelOfNull(JsonObject record, string naam, string pad, List<string> weg)
	{
		// A missing member and an explicit JSON null are both kept, as is any integer within the
		// int range.
		if (!record.TryGetPropertyValue(naam, out var knoop) ||
		    knoop is null ||
		    IsGeheel(knoop, int.MinValue, int.MaxValue) )
			return;
		
		Verwijder(record, naam, pad, weg);
	}
	
	private static void Tekst(
		JsonObject record,
		string naam,
		string pad,
		List<string> weg,
		Func<string, bool>? geldig = null,
		bool plaatshouder = false,
		bool ontbrekendTelt = false)
	{
			// When the member is absent: with a placeholder it is inserted and logged, with
			// ontbrekendTelt only the path is logged, and otherwise nothing happens.
			if (!record.TryGetPropertyValue(naam, out var knoop))
			{
				if (plaatshouder)
				{
					record[naam] = NaamPlaatshouder;
					weg.Add(pad);
					return;
				}

				if (ontbrekendTelt)
					weg.Add(pad);

				return;
			}

			if (IsTekst(knoop, out var tekst) &&
			    (geldig is null || geldig(tekst)))
				return;

			// Invalid values are always removed and logged; the placeholder is then put back when
			// requested.
			record.Remove(naam);
			weg.Add(pad);

			if (plaatshouder)
				record[naam] = NaamPlaatshouder;
	}

	private static void Verwijder(JsonObject record, string naam, string pad, List<string> weg)
	{
		record.Remove(naam);
		weg.Add(pad);
	}
	#endregion
}
