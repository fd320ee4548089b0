/*
 * A Razor page model whose GET handler does nothing and holds no state.
 */
namespace zaldeTia.Pages.Inventory
{
    using global::Microsoft.AspNetCore.Mvc.RazorPages;

    public class _ViewStartModel : PageModel
    {
        public void OnGet()
        {
        }
    }
}
