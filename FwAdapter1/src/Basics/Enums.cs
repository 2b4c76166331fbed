namespace Agilent.N5467A.Basics
{
    /// <summary>
    /// The kind of product the UDA generated: an add-in (Uda) or an app (App), and the framework
    /// level an add-in is built for (Fsl14: test groups; Fsl16: no test groups).
    /// </summary>
    public enum GeneratedProductType
    {
        /// <summary>
        /// The step's GeneratedProductType setter parses these names with a case-sensitive
        /// Enum.Parse, so renaming one breaks stored text.
        /// </summary>
        Uda,
        App,
        Fsl14,
        Fsl16
    }

    public enum InteractionType
    {
        ScpiQuery,
        SiclQuery,
        FileScpiQuery,
        MathCommand,
        VariableName,
        Value,
        TextCommand
    }
}
