namespace Buchhaltung.App.Models;

/// <summary>
/// Ein Buchungssatz.
/// </summary>
/// <param name="Datum">Belegdatum.</param>
/// <param name="Beleg">Belegnummer / Buchungsreferenz.</param>
/// <param name="Konto">Konto.</param>
/// <param name="Gegenkonto">Gegenkonto.</param>
/// <param name="Text">Buchungstext.</param>
/// <param name="Betrag">Betrag in Euro.</param>
public sealed record Buchung(
    DateTime Datum,
    string Beleg,
    string Konto,
    string Gegenkonto,
    string Text,
    decimal Betrag);
