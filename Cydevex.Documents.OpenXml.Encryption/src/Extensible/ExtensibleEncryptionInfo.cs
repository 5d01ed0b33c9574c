using System.Runtime.InteropServices;
using System.Xml;
using OpenMcdf;
using Cydevex.Documents.OpenXml.Encryption.Common;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Documents.OpenXml.Encryption.Extensible;

/// <summary>
/// Represents the information necessary for extensible encryption.
/// </summary>
[Logging]
public sealed partial record ExtensibleEncryptionInfo : IEncryptionInfo
{
    /// <summary>
    /// Represents whether the current state is proper.
    /// </summary>
    private readonly bool isValid;

    /// <summary>
    /// Represents the major version of the encryption format.
    /// </summary>
    private readonly short majorVersion;

    /// <summary>
    /// Represents the minor version of the encryption format.
    /// </summary>
    private readonly short minerVersion;

    /// <summary>
    /// Represents the encryption flag of the encrypted package.
    /// </summary>
    private readonly int headerFlag;

    /// <summary>
    /// Represents the size of the encryption header.
    /// </summary>
    private readonly int headerSize;

    /// <summary>
    /// Represents the header of the encrypted package.
    /// </summary>
    private readonly EncryptionHeader header;

    /// <summary>
    /// Represents the encryption data of the encrypted package.
    /// </summary>
    private readonly Xml.EncryptionData encryptionData;

    /// <summary>
    /// Represents the password verifier of the encrypted package.
    /// </summary>
    private readonly EncryptionVerifier verifier;

    /// <summary>
    /// Construct instance for <see cref="ExtensibleEncryptionInfo" />.
    /// </summary>
    /// <param name="IsValid">Represents whether the state is valid.</param>
    /// <param name="MajorVersion">Represents the major version of the encryption data.</param>
    /// <param name="MinerVersion">Represents the minor version of the encryption data.</param>
    /// <param name="HeaderFlag">Represents the encryption type flag.</param>
    /// <param name="HeaderSize">Represents the size of the encryption header.</param>
    /// <param name="Header">Represents the encryption header redundancy data.</param>
    /// <param name="EncryptionData">Represents the encryption data.</param>
    /// <param name="Verifier">Represents the information of password verifier.</param>
    public ExtensibleEncryptionInfo(
        bool IsValid,
        short MajorVersion,
        short MinerVersion,
        int HeaderFlag,
        int HeaderSize,
        EncryptionHeader Header,
        Xml.EncryptionData EncryptionData,
        EncryptionVerifier Verifier)
    {
        // Fields are stored as given, with no checks. The failure paths in Load pass null! for
        // every part not yet read, so only IsValid tells whether Header, EncryptionData and
        // Verifier can be used.
        this.isValid = IsValid;
        this.majorVersion = MajorVersion;
        this.minerVersion = MinerVersion;
        this.headerFlag = HeaderFlag;
        this.headerSize = HeaderSize;
        this.header = Header;
        this.encryptionData = EncryptionData;
        this.verifier = Verifier;
    }

    /// <inheritdoc />
    public bool IsValid
    {
        // Init accessors let a with expression replace any value, including IsValid, without the
        // stream being read again.
        get => this.isValid;
        init => this.isValid = value;
    }

    /// <summary>
    /// Gets the major version of the encryption format.
    /// </summary>
    public short MajorVersion
    {
        get => this.majorVersion;
        init => this.majorVersion = value;
    }

    /// <summary>
    /// Gets the minor version of the encryption format.
    /// </summary>
    public short MinerVersion
    {
        get => this.minerVersion;
        init => this.minerVersion = value;
    }

    /// <summary>
    /// Gets the encryption type flag of the encrypted package.
    /// </summary>
    public int HeaderFlag
    {
        get => this.headerFlag;
        init => this.headerFlag = value;
    }

    /// <summary>
    /// Gets the size of the encryption header.
    /// </summary>
    public int HeaderSize
    {
        get => this.headerSize;
        init => this.headerSize = value;
    }

    /// <summary>
    /// Gets the encryption header redundancy data.
    /// </summary>
    public EncryptionHeader Header
    {
        get => this.header;
        init => this.header = value;
    }

    /// <summary>
    /// Gets the encryption data.
    /// </summary>
    public Xml.EncryptionData EncryptionData
    {
        get => this.encryptionData;
        init => this.encryptionData = value;
    }

    /// <summary>
    /// Gets the password verifier data.
    /// </summary>
    public EncryptionVerifier Verifier
    {
        get => this.verifier;
        init => this.verifier = value;
    }

    /// <summary>
    /// Extensible encryption needs its own cryptographic provider, so passwords cannot be checked.
    /// </summary>
    public bool VerifyPassword(string password) => throw new NotSupportedException("Extensible encryption is not supported.");

    /// <summary>
    /// Extensible encryption needs its own cryptographic provider, so the package cannot be decrypted.
    /// </summary>
    public Stream? DecryptPackage(CfbStream cfStream, string password) => throw new NotSupportedException("Extensible encryption is not supported.");

    /// <summary>
    /// Load the ecryption information from the specified OOXML document.
    /// </summary>
    /// <param name="file">Represents the compound document.</param>
    public static ExtensibleEncryptionInfo Load(RootStorage file)
    {
        // The stream is disposed as soon as this method returns.
        using var stream = EncryptedOpenXml.OpenEncryptionInfo(file);
        return Load(stream);
    }

    /// <summary>
    /// Load the ecryption information from the specified stream.
    /// </summary>
    /// <param name="encryptionInfo">Represents the data stream.</param>
    public static ExtensibleEncryptionInfo Load(Stream encryptionInfo)
    {
        // Twelve bytes hold the two versions, the flag and the header size. Shorter data cannot be
        // parsed, so an invalid instance with zeros and nulls is returned.
        if (encryptionInfo.Length < 12)
        {
            // When OnError() returns null, the message is skipped entirely.
            StaticLogger.OnError()?.ZLogError($"Too short data. {CallerInfo.Here()}");
            return new(false, 0, 0, 0, 0, null!, null!, null!);
        }

        // Parsing always starts at offset zero, whatever position the caller left the stream at.
        encryptionInfo.Seek(0, SeekOrigin.Begin);

        Span<byte> buffer = stackalloc byte[12];
        encryptionInfo.ReadExactly(buffer);

        var majorVersion = MemoryMarshal.Read<short>(buffer[..2]);
        var minerVersion = MemoryMarshal.Read<short>(buffer[2..4]);

        // Only major version 3 or 4 with minor version 3 is accepted. The versions read are still
        // returned so the caller can report them.
        if ((majorVersion is not (3 or 4) ||
             minerVersion is not 3))
        {
            StaticLogger.OnError()?.ZLogError($"Old Version. {CallerInfo.Here()}");
            return new(false, majorVersion, minerVersion, 0, 0, null!, null!, null!);
        }

        // Bytes 4 to 7 hold the flag and bytes 8 to 11 the header size.
        var headerFlag = MemoryMarshal.Read<int>(buffer[4..8]);
        var headerSize = MemoryMarshal.Read<int>(buffer[8..]);

        EncryptionHeader header;
        try
        {
            // Rewinds to offset 8 so the header reader starts at the size field. Header, XML and
            // verifier are then read in turn from one stream position, so this order must stay.
            encryptionInfo.Seek(8, SeekOrigin.Begin);
            header = EncryptionHeader.ReadHeader(encryptionInfo);
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"Can not read header. {CallerInfo.Here()}");
            return new(false, majorVersion, minerVersion, headerFlag, headerSize, null!, null!, null!);
        }

        Xml.EncryptionData encryptionData;
        try
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Xml.EncryptionData));
            // The XML reader reads ahead, so it is given only the bytes up to the root's end tag,
            // and the stream is left just after them, where the verifier starts.
            var xml = new byte[encryptionInfo.Length - encryptionInfo.Position];
            encryptionInfo.ReadExactly(xml);
            var xmlLength = xml.AsSpan().LastIndexOf("EncryptionData>"u8) + "EncryptionData>"u8.Length;
            encryptionInfo.Seek(xmlLength - xml.Length, SeekOrigin.Current);
            // A DTD makes deserialization throw into the catch below, and no external resource is
            // resolved.
            var xmlReader = new System.Xml.XmlTextReader(new MemoryStream(xml, 0, xmlLength)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            // A root of any other type counts as unreadable.
            if (serializer.Deserialize(xmlReader) is not Xml.EncryptionData data)
            {
                StaticLogger.OnError()?.ZLogError($"Can not read EncryptionData. {CallerInfo.Here()}");
                return new(false, majorVersion, minerVersion, headerFlag, headerSize, header, null!, null!);
            }

            encryptionData = data;
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"Can not read EncryptionData. {CallerInfo.Here()}");
            return new(false, majorVersion, minerVersion, headerFlag, headerSize, header, null!, null!);
        }

        EncryptionVerifier verifier;
        try
        {
            // Reads from just after the XML.
            verifier = EncryptionVerifier.ReadVerifier(encryptionInfo);
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"Verify failed. {CallerInfo.Here()}");
            // Each failure keeps the parts read so far and leaves the rest null.
            return new(false, majorVersion, minerVersion, headerFlag, headerSize, header, encryptionData, null!);
        }

        // This is the only path that yields a valid instance.
        return new(true, majorVersion, minerVersion, headerFlag, headerSize, header, encryptionData, verifier);
    }
}
