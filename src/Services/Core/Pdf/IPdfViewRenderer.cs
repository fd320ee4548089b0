/*
 * Renders a view, chosen by its path and fed a model, into a string.
 */
namespace zaldeTia.Services.Core.Pdf
{
    public interface IPdfViewRenderer
    {
        Task<string> RenderViewToStringAsync(string viewPath, object model);
    }
}
