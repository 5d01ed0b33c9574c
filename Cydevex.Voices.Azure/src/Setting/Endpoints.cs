namespace Cydevex.Voices.Azure.Setting;

public static class EndPoints
{
    /// <summary>
    /// WebSocket(未対応)
    /// </summary>
    public static string AccessTokenEndPointTemplate { get; } = @"https://{0}.api.cognitive.microsoft.com/sts/v1.0/issueToken";
    /// <summary>
    /// 音声の一覧の取得
    /// </summary>
    public static string ListVoiceEndPointTemplate { get; } = @"https://{0}.tts.speech.microsoft.com/cognitiveservices/voices/list";
    /// <summary>
    /// 音声合成
    /// </summary>
    public static string SynthesizeEndPointTemplate { get; } = @"https://{0}.tts.speech.microsoft.com/cognitiveservices/v1";

    /// <summary>
    /// Region values are lowercase host labels meant for the templates. They must stay declared
    /// above KnownRegions, because static initializers run in textual order; a region declared
    /// after the list would be added as null.
    /// </summary>
    public static string CentralUS { get; } = @"centralus";
    public static string EastUS { get; } = @"eastus";
    public static string EastUS2 { get; } = @"eastus2";
    public static string NorthCentral { get; } = @"northcentralus";
    public static string SouthCentral { get; } = @"southcentralus";
    public static string WestCentral { get; } = @"westcentralus";
    public static string WestUS { get; } = @"westus";
    public static string WestUS2 { get; } = @"westus2";

    public static string CanadaCentral { get; } = @"canadacentral";
    public static string BrazilSouth { get; } = @"brazilsouth";
    public static string EastAsia { get; } = @"eastasia";
    public static string SoutheastAsia { get; } = @"southeastasia";
    public static string AustraliaEast { get; } = @"australiaeast";
    public static string CentralIndia { get; } = @"centralindia";
    public static string JapanEast { get; } = @"japaneast";
    public static string JapanWest { get; } = @"japanwest";
    public static string KoreaCentral { get; } = @"koreacentral";
    public static string NorthEurope { get; } = @"northeurope";
    public static string WestEurope { get; } = @"westeurope";
    public static string FranceCentral { get; } = @"francecentral";
    public static string UKSouth { get; } = @"uksouth";

    /// <summary>
    /// 既知のリージョン。
    /// </summary>
    public static IList<string> KnownRegions { get; } = new List<string>
    {
        CentralUS,
        EastUS,
        EastUS2,
        NorthCentral,
        SouthCentral,
        WestCentral,
        WestUS,
        WestUS2,

        CanadaCentral,
        BrazilSouth,

        EastAsia,
        SoutheastAsia,
        AustraliaEast,
        CentralIndia,
        JapanEast,
        JapanWest,
        KoreaCentral,

        NorthEurope,
        WestEurope,
        FranceCentral,
        UKSouth,
    }.AsReadOnly();
}
