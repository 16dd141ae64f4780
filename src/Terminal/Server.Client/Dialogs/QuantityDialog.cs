/*
 * Builds a MudBlazor dialog in code that edits one number and hands it back to whoever opened it.
 * The numeric field writes each change straight into Quantity. OK closes the dialog with that
 * value as an Ok result, and Cancel closes it without a value. The dialog instance comes from the
 * cascade supplied when the dialog is shown, so this component works only when opened through the
 * dialog service.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Server.Client.Dialogs;

public class QuantityDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;

    [Parameter] public double Quantity { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals, one per position in the tree, so the renderer can
        // match frames between renders; reusing or computing them would break diffing.
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Style", "margin:10px; background-color: #1F2937; color: #E5E7EB !important");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudNumericField<double>>(3);
            contentBuilder.AddComponentParameter(4, "Label", "Quantidade");
            // Immediate makes the field push its value on each keystroke rather than on blur, so
            // OK sees what was just typed.
            contentBuilder.AddComponentParameter(5, "Immediate", true);
            contentBuilder.AddComponentParameter(6, "AutoFocus", true);
            // Seeded from the parameter, so the caller's value is the starting number.
            contentBuilder.AddComponentParameter(7, "Value", Quantity);
            contentBuilder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<double>(this, (double value) =>
            {
                Quantity = value;
            }));
            contentBuilder.CloseComponent();
        }));
        builder.AddAttribute(9, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudButton>(10);
            actionsBuilder.AddComponentParameter(11, "Style", "background-color: #374151; color: #E5E7EB");
            actionsBuilder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
            actionsBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(14, "Cancelar")));
            actionsBuilder.CloseComponent();
            actionsBuilder.OpenComponent<MudButton>(15);
            actionsBuilder.AddComponentParameter(16, "Color", Color.Primary);
            actionsBuilder.AddComponentParameter(17, "Style", "background-color: #374151; color: #E5E7EB");
            // Typing 12.5 and pressing OK closes the dialog with a result whose data is the double
            // 12.5.
            actionsBuilder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Close(DialogResult.Ok(Quantity))));
            actionsBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(20, "OK")));
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
