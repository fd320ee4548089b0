/*
 * A Razor page model whose GET handler does nothing and holds no state.
 */
namespace zaldeTia.Pages;

using global::Microsoft.AspNetCore.Mvc.RazorPages;

public class _ViewImportsModel : PageModel
{
    public void OnGet()
    {
    }
}
