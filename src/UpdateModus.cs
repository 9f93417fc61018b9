namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// The update mode from the "-mode" option; None means the option has not been read yet.
    /// </summary>
    enum UpdateModus
    {
        None,
        Client,
        Server,
        ListLabel,
        Elster,
        CwService,
        VsRedistributables
    }
}
