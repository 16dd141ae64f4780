/*
 * Shows a modal dialog that lists the terminals whose type code is "handheld" and returns the one
 * the user picks. On initialization it subscribes to terminal change events from the entity event
 * store and loads the list, and each change event reloads it. The select writes the pick into
 * selectedTerminal. The confirm button closes the dialog with that terminal as an Ok result, and
 * Dispose removes the subscription.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Data.Entities;
using Shared.Events;
using Shared.Events.Interfaces;
using MudBlazor;
using Shared.Interfaces;
using Blazored.LocalStorage;
using Server.Client.Services;


namespace Server.Client.Dialogs;

public class SelectTerminalDialog : ComponentBase, IDisposable
{
    /// <summary>
    /// Cascaded by the dialog host; Confirm uses it to close the dialog and hand back the result.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;

    [Inject] private IEntityEventStore entityEventStore { get; set; } = default!;
    [Inject] private ISnackbar snackbar { get; set; } = default!;
    [Inject] private ITerminalService terminalService { get; set; } = default!;
    [Inject] private LayoutService layoutService { get; set; } = default!;
    
    /// <summary>
    /// Null until the user picks an item, and Confirm ignores clicks while it is null; reloading
    /// the list does not clear it.
    /// </summary>
    private Terminal? selectedTerminal;

    private List<Terminal> terminals = new List<Terminal>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position, so every select item the loop below
        // emits reuses 11 to 15.
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(2, "Style", "height: 100%; max-height: 400px;margin:10px; background-color: #1F2937; color: #E5E7EB !important");
        builder.AddComponentParameter(3, "ContentClass", "d-flex align-center justify-center");
        builder.AddAttribute(4, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudSelect<Terminal>>(5);
            contentBuilder.AddComponentParameter(6, "Label", "Terminal");
            contentBuilder.AddComponentParameter(7, "Style", "color: white");
            contentBuilder.AddComponentParameter(8, "Value", selectedTerminal);
            // The callback is created with this component as receiver, so after storing the pick
            // the component rerenders and passes it back as Value.
            contentBuilder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<Terminal>(this, (Terminal value) =>
            {
                selectedTerminal = value;
            }));
            contentBuilder.AddComponentParameter(10, "ChildContent", (RenderFragment)(itemsBuilder =>
            {
                foreach (var terminal in terminals)
                {
                    itemsBuilder.OpenComponent<MudSelectItem<Terminal>>(11);
                    itemsBuilder.AddComponentParameter(12, "Style", "color: white");
                    itemsBuilder.AddComponentParameter(13, "Value", terminal);
                    itemsBuilder.AddComponentParameter(14, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        itemBuilder.AddContent(15, terminal.Name);
                    }));
                    itemsBuilder.CloseComponent();
                }
            }));
            contentBuilder.CloseComponent();
        }));
        builder.AddAttribute(16, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenElement(17, "div");
            actionsBuilder.AddAttribute(18, "class", "justify-center");
            actionsBuilder.OpenComponent<MudButton>(19);
            actionsBuilder.AddComponentParameter(20, "Color", Color.Primary);
            actionsBuilder.AddComponentParameter(21, "Style", "background-color: #374151; color: #E5E7EB; margin: 0 auto");
            actionsBuilder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            actionsBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(24, "Confirmar");
            }));
            actionsBuilder.CloseComponent();
            actionsBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        
        // Registered before the first load, so a change that arrives during the fetch still
        // triggers a reload; Dispose removes this same handler.
        entityEventStore.RegisterHandler<EntitiesChangedEvent<Terminal>>(OnTerminalsChanged);

        await RefreshTerminals();
    }
    
    private void OnTerminalsChanged(EntitiesChangedEvent<Terminal> evt)
    {
        // The returned task is not awaited, so the handler returns at once and the reload finishes
        // later with its own rerender.
        RefreshTerminals();
    }

    public void Dispose() => entityEventStore.UnregisterHandler<EntitiesChangedEvent<Terminal>>(OnTerminalsChanged);

    protected async Task RefreshTerminals()
    {
        // StateHasChanged is needed because this also runs from the event handler, where Blazor
        // does not rerender on its own.
        terminals = await terminalService.GetByTerminalTypeCodeAsync("handheld");
        StateHasChanged();
    }

    private void Confirm()
    {
        // With nothing picked, the click does nothing and the dialog stays open.
        if (selectedTerminal is null)
        {
            return;
        }
        Console.WriteLine($"selectedTerminal: {selectedTerminal.Name}");
        MudDialog.Close(DialogResult.Ok(selectedTerminal));
    }
}
