namespace Cydevex.Documents.DataModel.Metadata;

/// <summary>
/// Only fields can carry this attribute, so it is read from enum members through reflection rather
/// than from types or properties.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class DocumentMetadataAttribute : Attribute
{
    public DocumentMetadataAttribute(
        string name,
        MetadataAvailability availability,
        string description)
    {
        Name = name;
        Availability = availability;
        Description = description;
    }

    /// <summary>
    /// Availability of metadata.
    /// </summary>
    public MetadataAvailability Availability { get; }

    /// <summary>
    /// Name of metadata.
    /// It must be unique.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// A short description.
    /// </summary>
    public string Description { get; }
}
