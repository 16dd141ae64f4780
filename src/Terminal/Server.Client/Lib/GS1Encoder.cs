/*
 * Wraps a JavaScript GS1 encoder object reached through JS interop and turns raw scanned strings
 * into human-readable text lines. Init creates the JS object and must run before any other method,
 * because every call goes through the reference it stores. TryParse offers the input first as a
 * data string and then as an AI data string, and reads the HRI after whichever form is accepted.
 */
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace Server.Client.Lib;

public class GS1Encoder
{
    private IJSRuntime _jsRuntime;
    private IJSObjectReference _jsGS1Encoder;

    public GS1Encoder(IJSRuntime JSRuntime)
    {
        this._jsRuntime = JSRuntime;
    }

    public async Task Init()
    {
        this._jsGS1Encoder = await _jsRuntime.InvokeAsync<IJSObjectReference>("GS1Module.createEncoder");
        await _jsGS1Encoder.InvokeVoidAsync("init");
        // Turns off the validation identified as 1 right after init, so every new encoder starts
        // with it disabled.
        await SetValidationEnabled(1, false);
    }

    public async Task SetValidationEnabled(int validation, bool enabled)
    {
        await _jsGS1Encoder.InvokeVoidAsync("setValidationEnabled", validation, enabled);
    }

    public async Task SetDataStr(string dataStr)
    {
        await _jsGS1Encoder.InvokeVoidAsync("setDataStr", dataStr);
    }
        
    public async Task<bool> TrySetDataStr(string dataStr)
    {
        return await _jsGS1Encoder.InvokeAsync<bool>("trySetDataStr", dataStr);
    }

    public async Task SetAiDataStr(string aiDataStr)
    {
        await _jsGS1Encoder.InvokeVoidAsync("setAiDataStr", aiDataStr);
    }
        
    public async Task<bool> TrySetAiDataStr(string dataStr)
    {
        return await _jsGS1Encoder.InvokeAsync<bool>("trySetAiDataStr", dataStr);
    }

    public async Task<string[]> GetHRI()
    {
        return await _jsGS1Encoder.InvokeAsync<string[]>("getHRI");
    }

    public async Task<string[]> TryParse(string str)
    {
        //add gs1 control char at the beginning 
        var dataStr = '^' + str.Replace("^", string.Empty).Replace('\x1d', '^');
        // For the input "AB^C\x1dD", the data string above becomes "^ABC^D": the carets are
        // dropped, each \x1d becomes a caret, and one caret is prefixed. This AI form becomes
        // "ABCD", with both removed.
        var aiDataStr = str.Replace("^", string.Empty).Replace("\x1d", string.Empty);


        //check if the string its valid GS1 func from web ts file
        if (await this.TrySetDataStr(dataStr))
        {
            string[]? result = await this.GetHRI();
            if (result.Length > 0)
            {
                return result;
            }
        }
        // Reached when the data-string form is rejected or yields no HRI lines.
        if (await this.TrySetAiDataStr(aiDataStr))
        {
            string[]? result = await this.GetHRI();
            if (result.Length > 0)
            {
                return result;
            }
        }

        // Empty when neither form is accepted or when both yield no lines.
        return [];
    }
}
