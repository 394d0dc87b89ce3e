namespace ZenvoVo.XmlSerializer
{
    /// <summary>
    /// The kind of XML mapping that a member's attributes give it.
    /// </summary>
    internal enum XmlAttributes
    {
        XmlIgnore,
        XmlAttribute,
        XmlArrayItem,
        XmlElement
    }
}
