/*
 * Holds the read-only text functions that feed a plugin editor's scribble texts on one DAW port.
 * These are four switch parameter texts and four V-Pot parameter texts keyed 1 to 4, plus special
 * message, parameter page, long plugin name, short plugin name and insert info texts. The Set
 * methods push new text into these functions, and ClearAllParameterAndInfoFunctions blanks them.
 * SetIsShowingSpecialMessages keeps a flag and its LED function in step. Plugin names are
 * compacted to two configured lengths before sending.
 */
namespace PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    public class EditorScribbleFunctions
    {
        private readonly int m_shortNameLength;

        private readonly int m_longNameLength;

        /// <summary>
        /// shortNameLength defaults to 0, which keeps the short plugin name always empty;
        /// longNameLength must exceed 4.
        /// </summary>
        public EditorScribbleFunctions(int portRegular, ReadonlyLedAssignerFunction showingSpecialPluginMessagesFunction, int longNameLength, int shortNameLength = 0)
        {
            PriroraAssert.Assert(longNameLength > 4);

            this.ShowingSpecialPluginMessagesFunction = showingSpecialPluginMessagesFunction;

            // The dictionaries already exist here because property initializers run before the
            // constructor body. Keys 1 to 4 match the number in each function name and are the
            // only indexes SetSwitchParamText and SetVPotParamText accept.
            for (int i = 1; i <= 4; i++)
            {
                PluginSwitchParameterStringFunctions.Add(
                    i,
                    new ReadonlyStringAssignerFunction(
                        $"HuiPluginEditorSwitchText{i}",
                        AssignerRegularity.DawPort_Outs,
                        portRegular,
                        0,
                        TextValueEventArgs.EmptyString));
                PluginVPotParameterStringFunctions.Add(
                    i,
                    new ReadonlyStringAssignerFunction(
                        $"HuiPluginEditorVPotText{i}",
                        AssignerRegularity.DawPort_Outs,
                        portRegular,
                        0,
                        TextValueEventArgs.EmptyString));
            }

            this.m_shortNameLength = shortNameLength;
            this.m_longNameLength = longNameLength;

            this.SpecialMessageStringFunction = new ReadonlyStringAssignerFunction(
                "HuiPluginEditorSpecialMessageText",
                AssignerRegularity.DawPort_Outs,
                portRegular,
                0,
                TextValueEventArgs.EmptyString);
            this.PluginParamPageStringFunction = new ReadonlyStringAssignerFunction(
                "HuiPluginEditorParamPageText",
                AssignerRegularity.DawPort_Outs,
                portRegular,
                0,
                TextValueEventArgs.EmptyString);
            this.ShortPluginNameStringFunction = new ReadonlyStringAssignerFunction(
                "HuiPluginEditorShortPluginNameText",
                AssignerRegularity.DawPort_Outs,
                portRegular,
                0,
                TextValueEventArgs.EmptyString);
            this.PluginNameStringFunction = new ReadonlyStringAssignerFunction(
                "HuiPluginEditorPluginNameText",
                AssignerRegularity.DawPort_Outs,
                portRegular,
                0,
                TextValueEventArgs.EmptyString);
            this.PluginInsertInfoStringFunction =
                new ReadonlyStringAssignerFunction(
                    "HuiPluginEditorInsertInfoText",
                    AssignerRegularity.DawPort_Outs,
                    portRegular,
                    0,
                    TextValueEventArgs.EmptyString);

            // Sends an empty value through every text function so displays start blank. It must
            // run after all the functions are created, since it dereferences each of them.
            this.ClearAllParameterAndInfoFunctions();
        }

        /// <summary>
        /// Copies the dictionary values into a new array on each access, so callers cannot alter
        /// the dictionary through the result.
        /// </summary>
        public IReadOnlyList<AssignerFunction> PluginSwitchTextFunctions =>
            PluginSwitchParameterStringFunctions.Values.ToArray();

        public IReadOnlyList<AssignerFunction> PluginVPotTextFunctions =>
            PluginVPotParameterStringFunctions.Values.ToArray();

        public ReadonlyLedAssignerFunction ShowingSpecialPluginMessagesFunction { get; }

        private Dictionary<int, ReadonlyStringAssignerFunction> PluginSwitchParameterStringFunctions { get; } = new Dictionary<int, ReadonlyStringAssignerFunction>();

        private Dictionary<int, ReadonlyStringAssignerFunction> PluginVPotParameterStringFunctions { get; } = new Dictionary<int, ReadonlyStringAssignerFunction>();

        private ReadonlyStringAssignerFunction SpecialMessageStringFunction { get; }

        private ReadonlyStringAssignerFunction PluginParamPageStringFunction { get; }

        private ReadonlyStringAssignerFunction PluginNameStringFunction { get; }

        private ReadonlyStringAssignerFunction ShortPluginNameStringFunction { get; }

        private ReadonlyStringAssignerFunction PluginInsertInfoStringFunction { get; }

        public bool IsShowingSpecialMessages { get; private set; }

        public FunctionId PluginNameStringFunctionId => this.PluginNameStringFunction.Id;

        public FunctionId SpecialMessageStringFunctionId => this.SpecialMessageStringFunction.Id;

        public void SetIsShowingSpecialMessages(bool showingSpecialMessages)
        {
            // Acts only on a real change: the special message text is cleared, and the LED
            // function is set On or Off to match the new flag.
            if (this.IsShowingSpecialMessages != showingSpecialMessages)
            {
                this.IsShowingSpecialMessages = showingSpecialMessages;
                this.SpecialMessageStringFunction.SendValue(string.Empty);
                this.ShowingSpecialPluginMessagesFunction.SendLedStatusToDisplays(this.IsShowingSpecialMessages ? LedStatus.On : LedStatus.Off);
            }
        }

        public void SetNewSpecialMessageText(string newSpecialMessage)
        {
            this.SpecialMessageStringFunction.SendValue(newSpecialMessage);
        }

        public void SetPluginNameString(string text)
        {
            // The same name is compacted twice, once for each configured length, and sent to the
            // long and short name functions.
            this.PluginNameStringFunction.SendValue(GetCompactedPluginNameStr(text, this.m_longNameLength));
            this.ShortPluginNameStringFunction.SendValue(GetCompactedPluginNameStr(text, this.m_shortNameLength));
        }

        public void SetInsertInfoString(string text)
        {
            this.PluginInsertInfoStringFunction.SendValue(text);
        }

        public void SetPluginParamPageInfoString(string text)
        {
            this.PluginParamPageStringFunction.SendValue(text);
        }

        public void SetSwitchParamText(string text, int index)
        {
            if (this.PluginSwitchParameterStringFunctions.TryGetValue(index, out ReadonlyStringAssignerFunction function))
            {
                // Switch and V-Pot texts go through SendToDisplays with a new TextValueEventArgs,
                // while the other setters use SendValue.
                function.SendToDisplays(new TextValueEventArgs(text));
            }
            else
            {
                // Any index other than 1 to 4 throws ArgumentException instead of being ignored.
                throw new ArgumentException("Bad param index " + index);
            }
        }

        public void SetVPotParamText(string text, int index)
        {
            if (this.PluginVPotParameterStringFunctions.TryGetValue(index, out ReadonlyStringAssignerFunction function))
            {
                function.SendToDisplays(new TextValueEventArgs(text));
            }
            else
            {
                throw new ArgumentException("Bad param index " + index);
            }
        }

        public void ClearAllParameterAndInfoFunctions()
        {
            for (int i = 1; i <= 4; i++)
            {
                // The indexers rely on keys 1 to 4 existing, which the constructor guarantees.
                this.PluginVPotParameterStringFunctions[i].SendValue(string.Empty);
                this.PluginSwitchParameterStringFunctions[i].SendValue(string.Empty);
                this.PluginInsertInfoStringFunction.SendValue(string.Empty);
                this.PluginParamPageStringFunction.SendValue(string.Empty);
                this.SetPluginNameString(string.Empty);
            }
        }

        private static string GetCompactedPluginNameStr(string origStr, int maxLength)
        {
            // A length of 0, the shortNameLength default, means that name is not shown, so empty
            // text is returned.
            if (maxLength == 0)
            {
                return string.Empty;
            }

            // Null, whitespace-only or short-enough names are returned unchanged; only longer
            // names are trimmed. For example, "Reverb=2" with maxLength 6 loses "=2" and becomes
            // "Reverb" before Compact is applied.
            if (!string.IsNullOrWhiteSpace(origStr) && (origStr.Length > maxLength))
            {
                // Get rid of trailing " =N".
                origStr = Regex.Replace(origStr, "=[0-9]$", string.Empty);

                return origStr.Compact(maxLength);
            }

            return origStr;
        }
    }
}
