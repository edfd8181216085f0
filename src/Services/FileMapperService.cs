using System.Text.Json;
using BRIROZA.Models;

namespace BRIROZA.Services;

/// <summary>
/// Reads and writes the JSON mapping file that links Rechnungs-Nr., Protokoll-Nr. and HR answer files.
/// </summary>
public class FileMapperService
{
    private readonly string _mappingFilePath;

    public FileMapperService(string mappingFilePath)
    {
        _mappingFilePath = mappingFilePath;
    }

    /// <summary>
    /// Adds a record for a sent file and saves the mapping file.
    /// </summary>
    public async Task RecordSentFileAsync(string rechnungsNr, string protokollNr, DateTime sentAt)
    {
        var records = await GetAllRecordsAsync().ConfigureAwait(false);
        records.Add(new FileMappingRecord { RechnungsNR = rechnungsNr, ProtokollNR = protokollNr, SentAt = sentAt });
        await SaveAsync(records).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns every record of the mapping file; none while the file does not exist.
    /// </summary>
    public async Task<List<FileMappingRecord>> GetAllRecordsAsync()
    {
        if (!File.Exists(_mappingFilePath)) return new List<FileMappingRecord>();

        using var stream = File.OpenRead(_mappingFilePath);
        return await JsonSerializer.DeserializeAsync<List<FileMappingRecord>>(stream).ConfigureAwait(false) ?? new List<FileMappingRecord>();
    }

    /// <summary>
    /// Sets the HR file name on the records of each Rechnungs-Nr. and saves the mapping file.
    /// </summary>
    /// <param name="hrMappings">Rechnungs-Nr. to HR file name.</param>
    public async Task SaveHrMappingsAsync(Dictionary<string, string> hrMappings)
    {
        var records = await GetAllRecordsAsync().ConfigureAwait(false);
        foreach (var record in records)
        {
            if (hrMappings.TryGetValue(record.RechnungsNR, out var hrFileName))
            {
                record.HRFileName = hrFileName;
            }
        }
        await SaveAsync(records).ConfigureAwait(false);
    }

    private async Task SaveAsync(List<FileMappingRecord> records)
    {
        using var stream = File.Create(_mappingFilePath);
        await JsonSerializer.SerializeAsync(stream, records, new JsonSerializerOptions { WriteIndented = true }).ConfigureAwait(false);
    }
}
