/*
 * A Razor page model whose GET handler does nothing and holds no state.
 */
namespace zaldeTia.Pages.Shared.Layouts
{
    using global::Microsoft.AspNetCore.Mvc.RazorPages;

    public class _InventoryLayoutModel : PageModel
    {
        public void OnGet()
        {
        }
    }
}
