/*
 * Reports a failed write to the target database, or a schema that does not fit this program, as a
 * single exception type whose Soort tells the administrator what to do. The private constructor
 * sets the optional details. Each of the four static factories sets only the details that belong
 * to its kind and builds a matching Dutch message, so callers create the exception only through
 * them.
 */
namespace Alrevex.Import.Doel;

/// <summary>
/// Het schrijven naar de doeldatabase ging mis — of het schema past niet bij dit programma.
///
/// Voor de beheerder, niet voor de lezer. <see cref="Soort"/> zegt wat er moet gebeuren — "update het
/// programma" is een ander antwoord dan "kies een ander bestand".
/// </summary>
public sealed class DoelDatabaseFoutException : Exception
{
    public DoelDatabaseFoutSoort Soort { get; }

    public string? Pad { get; }
    public int? AangetroffenSchemaVersie { get; }
    public int? VerwachteSchemaVersie { get; }
    public string? Tabel { get; }
    /// <summary>
    /// Never null: the constructor puts an empty list in place of null, so only KolommenOntbreken
    /// gives a non-empty list.
    /// </summary>
    public IReadOnlyList<string> OntbrekendeKolommen { get; }

    private DoelDatabaseFoutException(DoelDatabaseFoutSoort soort, string bericht,
        string? pad = null, int? aangetroffenSchemaVersie = null, int? verwachteSchemaVersie = null,
        string? tabel = null, IReadOnlyList<string>? ontbrekendeKolommen = null)
        : base(bericht)
    {
        Soort = soort;
        Pad = pad;
        AangetroffenSchemaVersie = aangetroffenSchemaVersie;
        VerwachteSchemaVersie = verwachteSchemaVersie;
        Tabel = tabel;
        OntbrekendeKolommen = ontbrekendeKolommen ?? [];
    }

    public static DoelDatabaseFoutException NietGevonden(string pad) =>
        new(DoelDatabaseFoutSoort.NietGevonden, $"Database niet gevonden: {pad}", pad: pad);

    /// <summary>
    /// Example: found 12, expected 11 gives a message naming both numbers and sets both version
    /// properties, while Pad and Tabel stay null.
    /// </summary>
    public static DoelDatabaseFoutException OnbekendSchema(int aangetroffenVersie, int verwachteVersie) =>
        new(DoelDatabaseFoutSoort.OnbekendSchema,
            $"De database heeft schemaversie {aangetroffenVersie}; dit importprogramma is gemaakt " +
            $"voor versie {verwachteVersie}. Werk Alrevex of het importprogramma bij — " +
            $"importeren tegen een onbekend schema is niet veilig.",
            aangetroffenSchemaVersie: aangetroffenVersie, verwachteSchemaVersie: verwachteVersie);

    public static DoelDatabaseFoutException TabelOntbreekt(string tabel) =>
        new(DoelDatabaseFoutSoort.TabelOntbreekt,
            $"Tabel '{tabel}' ontbreekt. Is dit wel een Alrevex-database?", tabel: tabel);

    /// <summary>
    /// The columns are joined with ", ", so Naam and Id read "de kolom(men) Naam, Id".
    /// </summary>
    public static DoelDatabaseFoutException KolommenOntbreken(string tabel, IReadOnlyList<string> kolommen) =>
        new(DoelDatabaseFoutSoort.KolommenOntbreken,
            $"Tabel '{tabel}' mist de kolom(men) {string.Join(", ", kolommen)}. " +
            $"Het schema van Alrevex is gewijzigd; werk het importprogramma bij.",
            tabel: tabel, ontbrekendeKolommen: kolommen);
}
