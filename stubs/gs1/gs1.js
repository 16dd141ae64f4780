// Stand-in for the GS1 barcode syntax engine, which can't be had here: GS1Module.createEncoder() gives an
// encoder with the members that Server.Client/Lib/GS1Encoder.cs calls, and hands the parsing to npm's
// gs1-barcode-parser-mod (its BarcodeParser.js, loaded before this script, defines parseBarcode).
window.GS1Module = {
    createEncoder: () => {
        let elements = [];
        const attempt = set => str => {
            try {
                set(str);
                return true;
            } catch {
                elements = [];
                return false;
            }
        };
        const encoder = {
            init: () => { },
            setValidationEnabled: (validation, enabled) => { },
            // "^" is FNC1: a leading one says the data is GS1, a later one separates two elements
            setDataStr: str => {
                if (!str.startsWith("^"))
                    throw new Error("not GS1 data");
                elements = parseBarcode(str.slice(1).replaceAll("^", "\x1d")).parsedCodeItems;
            },
            // the bracketed form, as (02)...(37)...(10)...
            setAiDataStr: str => {
                if (!str.startsWith("("))
                    throw new Error("not a bracketed AI data string");
                elements = parseBarcode(str).parsedCodeItems;
            },
            getHRI: () => elements.map(element => `(${element.ai}) ${element.raw}`)
        };
        encoder.trySetDataStr = attempt(encoder.setDataStr);
        encoder.trySetAiDataStr = attempt(encoder.setAiDataStr);
        return encoder;
    }
};
