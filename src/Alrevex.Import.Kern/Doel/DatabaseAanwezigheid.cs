/*
 * Two cases: the database already exists, or it is being created.
 */
namespace Alrevex.Import.Doel;

public enum DatabaseAanwezigheid
{
    BestaatAl = 0,
    WordtAangemaakt = 1,
}
