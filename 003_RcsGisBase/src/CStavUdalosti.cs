namespace RcsGisBase;

/// <summary>
/// Stav události
/// </summary>
public enum CStavUdalosti : int
{
    /// <summary>
    /// Čeká na ohlášení
    /// </summary>
    CekajiciNaOdbaveni = 100,

    /// <summary>
    /// Čeká na přečtení
    /// </summary>
    CekajiciPrecteno = 110,

    /// <summary>
    /// Odmítnuto
    /// </summary>
    Odmitnuto = 120,

    /// <summary>
    /// Zapracována 
    /// </summary>
    Zapracovana = 130,

    /// <summary>
    /// Inicializována
    /// </summary>
    Inicializovana = 200,

    /// <summary>
    /// Přebírána
    /// </summary>
    Prevzata = 210,

    /// <summary>
    /// Odložena
    /// </summary>
    Odlozena = 300,

    /// <summary>
    /// Zasahována bez SaP
    /// </summary>
    OtevrenaBezSaP = 400,

    /// <summary>
    /// Zasahována se SaP na cestě
    /// </summary>
    OtevrenaSaPNaCeste = 410,

    /// <summary>
    /// Zasahována se SaP na místě
    /// </summary>
    OtevrenaSaPNaMiste = 420,

    /// <summary>
    /// Lokalizována
    /// </summary>
    Lokalizovana = 430,

    /// <summary>
    /// Likvidována
    /// </summary>
    Likvidovana = 440,

    /// <summary>
    /// Ukončena
    /// </summary>
    UkoncenaOS = 500,

    /// <summary>
    /// Uzavřena
    /// </summary>
    UzavrenaOS = 510,

    /// <summary>
    /// Exportována do SK
    /// </summary>
    ExportovanaDoSK = 520,

    /// <summary>
    /// Values without summaries still keep their numeric code, since the state is exchanged as an
    /// int. Existing numbers must not change.
    /// </summary>
    PrevzataVZ = 600,

    UkoncenaVZ = 610,

    ExportovanaZozOnline = 620,

    PrevzataZPP = 700,

    UkoncenaZPP = 710,


    /// <summary>
    /// Codes rise in hundreds by phase and in tens within a phase, so a range check on the int
    /// value can group states by phase.
    /// </summary>
    PrevzataGarantemZaSSU = 750,


    UkoncenaGarantemZaSSU = 760,


    /// <summary>
    /// The state is carried as an int, so new states need unused numbers that fit their phase band.
    /// </summary>
    PotvrzenaKrajskymGarantem = 780,

    /// <summary>
    /// Připravena k archivaci
    /// </summary>
    PripravenaKArchivaci = 800
}
