namespace BRIROZA.Models
{
    /// <summary>
    /// Eintrag der Mapping-Datei: gesendete Rechnung, ihre Protokoll-Nr. und die zugehörige Antwortdatei.
    /// </summary>
    public class FileMappingRecord
    {
        public string RechnungsNR { get; set; } = string.Empty;
        public string? ProtokollNR { get; set; }
        public string? HRFileName { get; set; }
        public DateTime SentAt { get; set; }
    }
}
