namespace Alrevex.Import.Uitwissel;

/// <summary>Wat het toetsen van de knoop- en Zwarte Maan-varianten van een kaart opleverde.</summary>
internal ref struct Kaartontleding
{
    /// <summary>
    /// The explicit constructor lets the field initializer run. default(Kaartontleding) leaves
    /// Onbekend null.
    /// </summary>
    public Kaartontleding()
    {
    }

    /// <summary>De waarden buiten hun register, als <c>veld: waarde</c>.</summary>
    public List<string> Onbekend = [];

    /// <summary>Of een waarde afwijkt van de eigen instelling.</summary>
    public bool WijktAf;
}
