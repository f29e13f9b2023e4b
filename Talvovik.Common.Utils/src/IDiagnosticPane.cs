namespace Talvovik.Common.Utils
{
    /// <summary>
    /// The pane a tools handler shows its diagnostics in.
    /// </summary>
    public interface IDiagnosticPane
    {
    }
}
