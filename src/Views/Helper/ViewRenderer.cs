/*
 * Renders a controller's view to an HTML string instead of the response: the request's composite
 * view engine finds the view, the model is put on the controller's own ViewData, and the output
 * goes to a StringWriter.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace zaldeTia.Views.Helper
{
    /// <summary>
    /// Renders one of a controller's views to a string through the view engine.
    /// </summary>
    public static class ViewRenderer
    {
        public static async Task<string> RenderViewToStringAsync(Controller controller, string viewName, object? model)
        {
            var engine = controller.HttpContext.RequestServices.GetRequiredService<ICompositeViewEngine>();
            // With isMainPage false, _ViewStart files are not run, so a layout set only there is
            // not applied.
            var result = engine.FindView(controller.ControllerContext, viewName, isMainPage: false);
            if (!result.Success)
                throw new InvalidOperationException($"View '{viewName}' was not found.");

            // This replaces the controller's own model, which later View() calls in the same
            // action will see.
            controller.ViewData.Model = model;
            using var writer = new StringWriter();
            var context = new ViewContext(controller.ControllerContext, result.View, controller.ViewData,
                controller.TempData, writer, new HtmlHelperOptions());
            await result.View.RenderAsync(context);
            return writer.ToString();
        }
    }
}
