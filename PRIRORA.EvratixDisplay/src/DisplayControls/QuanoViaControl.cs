/*
 * Keeps a display's state in three instances of the update-info type and redraws it on a
 * background thread. Event handlers turn incoming args into values, using DefaultInfo when the
 * args are null, through the Update helpers. Under CurrentAndUpdateInfoLock those helpers store
 * each value in CurrentInfo as the full known state and in UpdateInfo as a pending change, then
 * call Update to signal the thread. The thread wakes, copies and clears the pending changes,
 * handles test mode itself, and hands the copy to the subclass's DoDisplayUpdate. Bar-drawing
 * helpers and SendChangedStringValues give subclasses common rendering steps. Disposing the signal
 * event ends the thread's loop.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    // ReSharper disable UnusedMember.Global - keep methods here together, even if they are
    // not used right now.
    // ReSharper disable UnusedMember.Local
    // ReSharper disable UnusedMethodReturnValue.Global

    public abstract class QuanoViaControl<TUpdateInfo, TLatestValues> : IDisposable
        where TUpdateInfo : UpdateInfoForQuanoVia, new()
        where TLatestValues : QuanoViaControlUpdateThreadLatestValues, new()
    {
        /// <summary>
        /// Each closed generic type gets its own static source, and its name includes both type
        /// arguments so traces can be told apart. At SourceLevels.Warning, only Warning, Error and
        /// Critical events pass; the many Verbose and Information calls are filtered out unless the
        /// level is changed.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new(
            string.Format("QuanoViaControl_{0}_{1}", typeof(TUpdateInfo), typeof(TLatestValues)), SourceLevels.Warning);

        /// <summary>
        /// The event starts unsignalled, so the update thread blocks until the first Update call.
        /// Being auto-reset, several Set calls made before the thread wakes collapse into a single
        /// redraw pass.
        /// </summary>
        private readonly AutoResetEvent m_doUpdateResetEvent = new(false);
        protected const byte TestModeBorderWidth = 1;
        /// <summary>
        /// Guards Dispose so the event is disposed at most once, however many times Dispose is
        /// called.
        /// </summary>
        private bool m_disposed;

        protected QuanoViaControl(
            PriroraDevice device,
            QuanoVia quanoVia,
            string controlName,
            AssignerRegularity assignerRegularity,
            int regular)
        {
            m_quanoVia = quanoVia;
            m_priroraDevice = device;

            // All three info objects are created and initialised before any control is registered
            // or the thread is started. Handlers and the thread can therefore dereference them
            // from their first call.
            DefaultInfo = new TUpdateInfo();
            DefaultInfo.Init();

            CurrentInfo = new TUpdateInfo();
            CurrentInfo.Init();

            UpdateInfo = new TUpdateInfo();
            UpdateInfo.Init();

            DisplayIfValidEventAssignerControl testModeActiveCtrl = new(controlName + ".Test.TestModeActive", assignerRegularity, regular);
            // The handler reads DefaultInfo's field by value at event time and passes
            // CurrentInfo's and UpdateInfo's fields by ref, so the shared helper writes straight
            // into both objects. Both LED and bool args are accepted for test mode.
            testModeActiveCtrl.DisplayChanged += (_, e) => UpdateBoolFromLedOrBoolArgs(
                "TestModeActive",
                e,
                DefaultInfo.m_isTestModeActive,
                ref CurrentInfo.m_isTestModeActive,
                ref UpdateInfo.m_isTestModeActive);
            m_priroraDevice.AddControl(testModeActiveCtrl);

            EventAssignerControl testBorderCtrl = new(controlName + ".Test.Border", assignerRegularity, regular);
            testBorderCtrl.DisplayChanged += (_, e) => UpdateLedColourTypeFromLedArgs(
                "Test border",
                e,
                DefaultInfo.m_testBorderColour,
                ref CurrentInfo.m_testBorderColour,
                ref UpdateInfo.m_testBorderColour);
            m_priroraDevice.AddControl(testBorderCtrl);

            DisplayIfValidEventAssignerControl screenSaverActiveCtrl =
                new(controlName + ".ScreenSaverActive", assignerRegularity, regular);
            // Screen saver state comes as enum args, so it has its own handler rather than one of
            // the generic bool helpers.
            screenSaverActiveCtrl.DisplayIfValidChanged += ScreenSaverActiveCtrl_DisplayChanged;
            m_priroraDevice.AddControl(screenSaverActiveCtrl);

            // As a background thread it does not keep the process alive. Its name combines
            // controlName and regular so each instance is identifiable in a debugger.
            var thread = new Thread(DisplayUpdateThread)
            {
                IsBackground = true,
                Name = string.Format("{0} {1} Update Display Thread", controlName, regular),
            };
            ThreadManager.Add();
            thread.Start();
        }

        protected QuanoVia m_quanoVia { get; }
        protected PriroraDevice m_priroraDevice { get; }

        protected TUpdateInfo DefaultInfo { get; }
        protected TUpdateInfo CurrentInfo { get; }
        protected TUpdateInfo UpdateInfo { get; }
        /// <summary>
        /// The only lock protecting CurrentInfo and UpdateInfo. Event handlers write both objects
        /// under it, and the update thread reads and clears UpdateInfo under it. DefaultInfo is
        /// only read and is never taken under the lock.
        /// </summary>
        protected object CurrentAndUpdateInfoLock { get; } = new();

        /// <summary>
        /// Runs on the update thread, outside the lock, with the thread's private copy of the
        /// pending changes. In that copy a null field means no change since the last pass. The
        /// exception is just after test mode ends, when the copy holds the whole current state.
        /// latestValues persists between passes.
        /// </summary>
        protected abstract void DoDisplayUpdate(TUpdateInfo updateInfo, TLatestValues latestValues);

        protected void Update()
        {
            // Only signals; the redraw happens later on the update thread, so callers never block
            // on drawing.
            m_doUpdateResetEvent.Set();
        }

        private void ScreenSaverActiveCtrl_DisplayChanged(object? x, ValueEventArgs? e)
        {
            bool updated;
            // Null args mean the control has no valid value, so the default is used. The default
            // field must be non-null, or .Value throws.
            if (e is null)
            {
                updated = DefaultInfo.m_screenSaverActive!.Value;
            }
            else if (e is EnumValueEventArgs<TileScreenSaverState> enumEventArgs)
            {
                updated = enumEventArgs.EnumValue == TileScreenSaverState.ScreenSaverActive;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"ScreenSaverActiveCtrl Received unexpected args {e}. Expected enum args");
                return;
            }

            lock (CurrentAndUpdateInfoLock)
            {
                // UpdateInfo is only marked when the state actually changes. Update is still
                // called either way, which at worst causes a pass with nothing new to draw.
                if (updated != CurrentInfo.m_screenSaverActive)
                {
                    CurrentInfo.m_screenSaverActive = updated;
                    UpdateInfo.m_screenSaverActive = CurrentInfo.m_screenSaverActive;
                }
            }

            Update();
        }

        private void DisplayUpdateThread()
        {
            // Both objects are private to this thread. updateInfo is refilled from UpdateInfo on
            // each pass, and latestValues carries remembered state such as TestModeActive from one
            // pass to the next.
            var latestValues = new TLatestValues();
            var updateInfo = new TUpdateInfo();

            ThreadManager.Add();
            s_trace.TraceEvent(TraceEventType.Information, 0, "Starting display objects thread");

            int delayTime = 0;
            while (WaitForUpdateSignal())
            {
                try
                {
                    // Throttles passes to roughly one per 40 ms. For example, if the last pass
                    // took 15 ms the thread sleeps 25 ms, and if it took 50 ms it does not sleep.
                    // Changes arriving during the sleep pile up in UpdateInfo and are drawn
                    // together in the same pass.
                    Thread.Sleep(Math.Max(0, 40 - delayTime));
                    long loopStartTime = Stopwatch.GetTimestamp();

                    lock (CurrentAndUpdateInfoLock)
                    {
                        // Copying and clearing happen in one locked block, so no change written by
                        // a handler can fall between them and be lost. Anything written after this
                        // block waits for the next signal.
                        updateInfo.DeepCopy(UpdateInfo);

                        // We now update copies of the latest values, so discard them now that they have been
                        // copied. This avoids needing to copy them each time round the loop.
                        // This means that the update thread and the state of that happens to currently
                        // be in may lag on the latest values when compared to the state of such maintained
                        // apart from the state of the update thread.
                        // So the update thread may lag from the current latest values due to processing time.
                        UpdateInfo.ResetToNulls();
                    }

                    // The field only has a value when test mode changed since the last pass.
                    if (updateInfo.m_isTestModeActive.HasValue)
                    {
                        latestValues.TestModeActive = updateInfo.m_isTestModeActive.Value;
                        if (!latestValues.TestModeActive)
                        {
                            lock (CurrentAndUpdateInfoLock)
                            {
                                // On leaving test mode the pending copy is replaced by the full
                                // current state. Every element is then redrawn over the grey test
                                // background instead of only the fields that happened to change.
                                updateInfo.DeepCopy(CurrentInfo);
                            }
                        }
                        else
                        {
                            // Entering test mode covers the whole screen, from (0,0) at full width
                            // and height, with DarkGray before the subclass draws.
                            m_quanoVia.DrawBox(0, 0, m_quanoVia.Width, m_quanoVia.Height, LedColourType.DarkGray, "testModeBackground");
                        }
                    }

                    DoDisplayUpdate(updateInfo, latestValues);

                    // Measured from after the sleep, so only processing time counts against the
                    // next 40 ms wait.
                    delayTime = (int)StopwatchHelperFunctions.MillisecondsSinceTimestamp(loopStartTime);
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Critical, 0, ex.ToString());
                    // Without rethrow, the loop continues with the next signal, and delayTime
                    // keeps the previous pass's value.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Waits for an update signal. Returns false once the reset event has been disposed, which
        /// ends the update loop.
        /// </summary>
        private bool WaitForUpdateSignal()
        {
            try
            {
                return m_doUpdateResetEvent.WaitOne();
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        /// <summary>
        /// For some reason (it won't be investigated), the LCD displays will sometimes become set with "DEFAULT" values, rather than
        /// the values that were achieved during normal running.
        /// This method reloads the values that have been most recently assigned to the controls, as it is noticed that
        /// at these times that happens.
        /// </summary>
        public void ResendLatestValues()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "ResendLatestValues called. Requesting update of all parameters.");

            lock (CurrentAndUpdateInfoLock)
            {
                // Marks every field of the current state as pending. The next pass therefore
                // resends everything, not just recent changes.
                UpdateInfo.DeepCopy(CurrentInfo);
            }

            Update();
        }

        /// <summary>
        /// These delegates return a ref to a field of the info object they are given. One helper
        /// can then read DefaultInfo and both read and replace the same field in CurrentInfo and
        /// UpdateInfo without knowing the concrete type.
        /// </summary>
        protected delegate ref T[] GetEnumArray<T>(TUpdateInfo updateInfo);

        protected delegate ref byte[] GetMeterValueArray(TUpdateInfo updateInfo);

        protected delegate ref byte? GetBitfieldByte(TUpdateInfo updateInfo);

        protected delegate ref string?[]? GetStringArray(TUpdateInfo updateInfo);

        /// <summary>
        /// Receives the strip index and the text for that strip, as called by
        /// SendChangedStringValues.
        /// </summary>
        protected delegate void SendStringToLcd(byte screenIndex, string text);

        #region Drawing helpers

        /// <summary>
        /// Draws a vertical bar with padding (filled with black) above to total height,
        /// and the colour starting at the bottom.
        /// </summary>
        protected void DrawVerticalBar(ushort x, ushort y,
            ushort width, ushort height,
            double fractionLit,
            LedColourType displayColour, string msgIdString)
        {
            // The lit height is truncated toward zero. For example, with height 100 and
            // fractionLit 0.37 the lit height is 37 and the padding 63. The padding box is drawn
            // in DarkGray at y, and the lit box at y + 63. Boxes of zero size are skipped.
            ushort litHeight = (ushort)(fractionLit * height);
            ushort paddingHeight = (ushort)(height - litHeight);

            if (paddingHeight > 0)
            {
                m_quanoVia.DrawBox(x, y, width, paddingHeight, LedColourType.DarkGray, msgIdString + "padding");
            }

            if (litHeight > 0)
            {
                m_quanoVia.DrawBox(x, Convert.ToUInt16(y + paddingHeight), width, litHeight, displayColour, msgIdString);
            }
        }

        /// <summary>
        /// Draws a horizontal bar with padding (filled with black) to the right of total width,
        /// with the coloured portion starting at the left.
        /// </summary>
        protected void DrawHorizontalBar(ushort x, ushort y,
            ushort width, ushort height,
            double fractionLit,
            LedColourType displayColour, string msgIdString)
        {
            // Mirrors DrawVerticalBar along the other axis. With width 50 and fractionLit 0.5, a
            // 25-wide coloured box is drawn at x and a 25-wide DarkGray box at x + 25.
            ushort litWidth = (ushort)(fractionLit * width);
            ushort paddingWidth = (ushort)(width - litWidth);

            if (litWidth > 0)
            {
                m_quanoVia.DrawBox(x, y, litWidth, height, displayColour, msgIdString);
            }

            if (paddingWidth > 0)
            {
                m_quanoVia.DrawBox(Convert.ToUInt16(x + litWidth), y, paddingWidth, height, LedColourType.DarkGray, msgIdString + "padding");
            }
        }

        #endregion Drawing helpers

        #region Update values helpers

        /// <summary>
        /// Used only for ICDs which would be correctly assigned, with new widgets written, without any other kind of AssignerControl.
        /// </summary>
        protected void UpdateDebug(
            string loggingIdentifier,
            PrepareEventArgs? e)
        {
            // Only writes to the console; no info object is changed and no redraw is signalled.
            Console.WriteLine($"Control '{loggingIdentifier}' had prepare args {e}");
        }

        /// <summary>
        /// Used only for ICDs which would be correctly assigned, with new widgets written, without any other kind of AssignerControl.
        /// </summary>
        protected void UpdateDebug(
            string loggingIdentifier,
            ValueEventArgs? e)
        {
            Console.WriteLine($"Control '{loggingIdentifier}' had args {e}");
        }

        protected void UpdateLedColourTypeFromPrepareArgs(
            object? sender,
            PrepareEventArgs? e,
            ref LedColourType? currentColourValue,
            ref LedColourType? updateColourValue)
        {
            // e must be non-null here, because BaseColour is read through the null-forgiving
            // operator. Both the current and pending fields receive the same colour.
            lock (CurrentAndUpdateInfoLock)
            {
                currentColourValue = e!.BaseColour;
                updateColourValue = e.BaseColour;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateLedColourTypeFromPrepareArgs got '{currentColourValue}' from {sender}.");

            Update();
        }

        protected void UpdateLawFromPrepareArgs(PrepareEventArgs? e, ref ILaw? law)
        {
            // Replaces the caller's law through ref, without taking the lock, then signals a
            // redraw so values can be shown through the new law.
            law = LawBuilder.MakeMeALaw(e, 1, 0, 0.25);

            Update();
        }

        protected void UpdateLawFromPrepareArgs(PrepareEventArgs? e, ref ILaw? law, double maxControlPosition)
        {
            // This overload does not call Update, so the new law only shows when a later value or
            // signal triggers a pass.
            law = LawBuilder.MakeMeALaw(e, maxControlPosition, 0, 0.25);
        }

        /// <summary>
        /// Uses the given law to determine the control value corresponding to the given args.
        /// </summary>
        protected void UpdateControlValueFromRealArgs(
            string loggingIdentifier,
            ValueEventArgs? e, ILaw? law,
            double? defaultValue, ref double? currentValue,
            ref double? updateValue)
        {
            double? uncheckedValue;
            if (e is null)
            {
                uncheckedValue = defaultValue;
            }
            else if (e is RealValueEventArgs realValueEventArgs)
            {
                // law must already be set by the time real args arrive, or this line throws. The
                // raw real value is mapped through the law's FunctionToControl.
                uncheckedValue = law!.FunctionToControl(realValueEventArgs.RealValue);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateControlValueFromRealArgs {loggingIdentifier} received unexpected args {e}. Expected real args");
                return;
            }
            lock (CurrentAndUpdateInfoLock)
            {
                // Unlike the array and list helpers, this stores the value even when it equals the
                // current one, so repeated identical args still trigger a redraw of that field.
                updateValue = uncheckedValue;
                currentValue = uncheckedValue;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateControlValueFromRealArgs {loggingIdentifier} set to '{currentValue}'.");

            Update();
        }

        protected void UpdateReadOnlyStringListFromStringListValueEventArgs(
            string loggingIdentifier,
            ValueEventArgs? e,
            IReadOnlyList<string> defaultStringList, ref IReadOnlyList<string> currentStringList, ref IReadOnlyList<string> updateStringList)
        {
            IReadOnlyList<string> uncheckedList;
            if (e is null)
            {
                uncheckedList = defaultStringList;
            }
            else if (e is StringListValueEventArgs stringListValueEventArgs)
            {
                IReadOnlyList<string>? list = stringListValueEventArgs.StringListValue;
                // A null list in the args is stored as an empty array, so the current list never
                // becomes null from args.
                uncheckedList = list ?? Array.Empty<string>();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateStringListFromTextArgs Received unexpected args {e} for {loggingIdentifier}. Expected text args");
                return;
            }
            lock (CurrentAndUpdateInfoLock)
            {
                // SequenceEqual compares element by element, so a new list instance with the same
                // contents does not mark the field as pending. Update is still called either way.
                if (!uncheckedList.SequenceEqual(currentStringList))
                {
                    currentStringList = uncheckedList;
                    updateStringList = currentStringList;
                }
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateStringListFromTextArgs for {loggingIdentifier} updated to {uncheckedList}.");

            Update();
        }

        protected void UpdateLedColourTypeFromLedArgs(
            string loggingIdentifier,
            ValueEventArgs? e,
            LedColourType? defaultLedColourValue, ref LedColourType? currentLedColourValue,
            ref LedColourType? updateLedColourValue)
        {
            LedColourType? uncheckedValue;
            if (e is null)
            {
                uncheckedValue = defaultLedColourValue;
            }
            else if (e is LedValueEventArgs ledValueEventArgs)
            {
                uncheckedValue = ledValueEventArgs.MainColour;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateLedColourTypeFromLedArgs {loggingIdentifier} received unexpected args {e}. Expected led args");
                return;
            }
            lock (CurrentAndUpdateInfoLock)
            {
                updateLedColourValue = uncheckedValue;
                currentLedColourValue = uncheckedValue;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateLedColourTypeFromLedArgs {loggingIdentifier} set to '{currentLedColourValue}'.");
            }

            Update();
        }

        protected void UpdateBoolFromBoolArgs(
            string loggingIdentifier,
            ValueEventArgs? e,
            bool? defaultValue, ref bool? currentValue,
            ref bool? updateValue)
        {
            bool? uncheckedValue;
            if (e is null)
            {
                uncheckedValue = defaultValue;
            }
            else if (e is BoolValueEventArgs boolValueEventArgs)
            {
                uncheckedValue = boolValueEventArgs.BoolValue;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateBoolFromBoolArgs {loggingIdentifier} received unexpected args {e}. Expected bool args");
                return;
            }

            lock (CurrentAndUpdateInfoLock)
            {
                updateValue = uncheckedValue;
                currentValue = uncheckedValue;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateBoolFromBoolArgs {loggingIdentifier} set to '{currentValue}'.");

            Update();
        }

        protected void UpdateBoolFromLedOrBoolArgs(
            string loggingIdentifier,
            ValueEventArgs? e,
            bool? defaultValue, ref bool? currentValue,
            ref bool? updateValue)
        {
            bool? uncheckedValue;
            if (e is null)
            {
                uncheckedValue = defaultValue;
            }
            else if (e is LedValueEventArgs ledValueEventArgs)
            {
                // Off and Dim both read as false, and every other LED status reads as true.
                uncheckedValue = ledValueEventArgs.LedStatus is not LedStatus.Off and not LedStatus.Dim;
            }
            else if (e is BoolValueEventArgs boolValueEventArgs)
            {
                uncheckedValue = boolValueEventArgs.BoolValue;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateBoolFromLedOrBoolArgs {loggingIdentifier} received unexpected args {e}. Expected LED or Bool args");
                return;
            }

            lock (CurrentAndUpdateInfoLock)
            {
                updateValue = uncheckedValue;
                currentValue = uncheckedValue;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateBoolFromLedOrBoolArgs {loggingIdentifier} set to '{currentValue}'.");

            Update();
        }

        /// <summary>
        /// Takes an already-decoded value, so there is no default and no args type check. The value
        /// is stored and signalled even when unchanged.
        /// </summary>
        protected void UpdateSByteValue(
            string loggingIdentifier,
            sbyte newValue,
            ref sbyte? currentValue,
            ref sbyte? updateValue)
        {
            lock (CurrentAndUpdateInfoLock)
            {
                updateValue = newValue;
                currentValue = newValue;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateSByteValue {loggingIdentifier} updating '{newValue}'.");

            Update();
        }

        protected void UpdateByteFromLawRealArgs(
            string loggingIdentifier,
            ValueEventArgs? e, ILaw? law,
            byte? defaultValue, ref byte? currentValue, ref byte? updateValue)
        {
            byte? uncheckedValue;
            if (e is null)
            {
                uncheckedValue = defaultValue;
            }
            else if (e is RealValueEventArgs realValueEventArgs)
            {
                // Convert.ToInt32 rounds to the nearest integer, with ties going to even, rather
                // than truncating. Out-of-range results are clamped, so 300.4 becomes 300 and then
                // 255, and -3 becomes 0. The warning logs the args' RealValueAsInt rather than the
                // mapped value.
                int value = Convert.ToInt32(law!.FunctionToControl(realValueEventArgs.RealValue));
                if (value is < 0 or > 255)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateByteFromLawRealArgs {loggingIdentifier} received real value outside byte range {realValueEventArgs.RealValueAsInt}");
                    value = RangeLimitHelper.RangeLimit(value, 0, 255);
                }
                uncheckedValue = (byte)value;

            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateByteFromLawRealArgs {loggingIdentifier} received unexpected args {e}. Expected real args");
                return;
            }

            lock (CurrentAndUpdateInfoLock)
            {
                updateValue = uncheckedValue;
                currentValue = uncheckedValue;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateByteFromLawRealArgs {loggingIdentifier} updating '{uncheckedValue}'.");

            Update();
        }

        protected void UpdateEnumFromEnumValueEventArgs<T>(
            string loggingIdentifier,
            ValueEventArgs? e,
            T? defaultValue, ref T? currentValue,
            ref T? updateValue)
            where T : struct, IConvertible
        {
            // The constraints only require a struct that is IConvertible, so whether T is an enum
            // is checked at run time. Args of a different enum type fall through to the warning
            // branch.
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            T? uncheckedValue;
            if (e is null)
            {
                uncheckedValue = defaultValue;
            }
            else if (e is EnumValueEventArgs<T> enumValueEventArgs)
            {
                uncheckedValue = enumValueEventArgs.EnumValue;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateEnumFromEnumValueEventArgs {loggingIdentifier} Received unexpected args {e}. Expected {typeof(T)} args");
                return;
            }
            lock (CurrentAndUpdateInfoLock)
            {
                updateValue = uncheckedValue;
                currentValue = uncheckedValue;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateEnumFromEnumValueEventArgs {loggingIdentifier} got '{uncheckedValue}'.");

            Update();
        }

        /// <summary>
        /// Sets the option array enum value of an enum array at a stripIndex, range checks and asserts index is valid.
        /// </summary>
        /// <typeparam name="T">enumType.</typeparam>
        /// <param name="loggingIdentifier">string.</param>
        /// <param name="e">ValueEventArgs.</param>
        /// <param name="stripIndex">int.</param>
        /// <param name="getEnumArray">GetEnumArray<T>.</param>
        protected void UpdateEnumFromEnumValueEventArgs<T>(
            string loggingIdentifier,
            ValueEventArgs? e,
            int stripIndex,
            GetEnumArray<T> getEnumArray)
            where T : struct, IConvertible, IComparable
        {
            // The array length in DefaultInfo defines the valid strip range for CurrentInfo and
            // UpdateInfo as well.
            int expectedMeterCount = getEnumArray(DefaultInfo).Length;

            PriroraAssert.Assert((stripIndex < expectedMeterCount), $"Invalid strip index when setting enum value for {loggingIdentifier}");
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateEnumFromEnumValueEventArgs called for logging identifier: {loggingIdentifier} : with strip index: {stripIndex} :");
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            T newValue;
            if (e is null)
            {
                T[] values = getEnumArray(DefaultInfo);
                PriroraAssert.Assert(values != null, "DefaultInfo should never have null fields");
                // Null args fall back to this strip's entry in the default array, not to the whole
                // array.
                newValue = values[stripIndex];
            }
            else if (e is EnumValueEventArgs<T> enumValueEventArgs)
            {
                newValue = enumValueEventArgs.EnumValue;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateEnumFromEnumValueEventArgs Received unexpected args {e} for {loggingIdentifier}. Expected enum args");
                return;
            }

            lock (CurrentAndUpdateInfoLock)
            {
                T[] currentArray = getEnumArray(this.CurrentInfo);
                PriroraAssert.Assert(currentArray != null, "m_currentInfo should never have null fields");
                ref T[]? updateArray = ref getEnumArray(this.UpdateInfo);
                // Only a real change marks the array as pending, so repeated identical values cost
                // no redraw work beyond the signal.
                if (!newValue.Equals(currentArray[stripIndex]))
                {
                    currentArray[stripIndex] = newValue;
                    if (updateArray == null)
                    {
                        updateArray = new T[expectedMeterCount];
                    }
                    // UpdateInfo's field ends up referencing CurrentInfo's array itself. The whole
                    // array is therefore pending, and later edits to other strips show through it
                    // until the update thread clears UpdateInfo.
                    updateArray = currentArray;
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateEnumArrayValue for {loggingIdentifier} updated to {newValue} on strip {stripIndex}.");
                }
            }

            Update();
        }

        protected void UpdateStringFromTextArgs(
            string loggingIdentifier,
            ValueEventArgs? e,
            string? defaultValue, ref string? currentValue,
            ref string? updateValue,
            bool acceptIntValue = false)
        {
            string? uncheckedValue;
            if (e is null)
            {
                uncheckedValue = defaultValue;
            }
            else if (e is TextValueEventArgs textValueEventArgs)
            {
                // A null text value becomes the empty string, so only the default can put null
                // into the current field.
                uncheckedValue = textValueEventArgs.TxtValue ?? string.Empty;
            }
            else if (acceptIntValue && e is IntValueEventArgs intValueEventArgs)
            {
                // With acceptIntValue set, integer args are shown as their display string; without
                // it they are rejected with a warning.
                uncheckedValue = intValueEventArgs.ToDisplayString();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateStringFromTextArgs Received unexpected args {e} for {loggingIdentifier}. Expected text args");
                return;
            }

            lock (CurrentAndUpdateInfoLock)
            {
                updateValue = uncheckedValue;
                currentValue = uncheckedValue;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateStringFromTextArgs got '{uncheckedValue}'.");

            Update();
        }

        /// <summary>
        /// This method is for all meters which are set to the matching index on a given LCD strip. This method updates all update
        /// info with the meter value of the messages values which is then read by the display control to write up to the LCD.
        /// </summary>
        /// <param name="signalValue">byte received from message.</param>
        /// <param name="peakValue">byte received from message.</param>
        /// <param name="meterArrayIndex">this is the meter index to update on the strip, not the strip index.</param>
        /// <param name="getSignalMeterValueArray">These params are used to make this method generic. This function then returns the
        /// correct array from the info data type, and the correct meter from the passed index.</param>
        protected void MeterUpdated(
            byte signalValue,
            byte peakValue,
            int meterArrayIndex,
            GetMeterValueArray getSignalMeterValueArray,
            GetMeterValueArray? getPeakMeterValueArray = null)
        {
            lock (CurrentAndUpdateInfoLock)
            {
                byte[] signalArray = getSignalMeterValueArray(this.CurrentInfo);
                byte[]? peakArray = getPeakMeterValueArray != null ? getPeakMeterValueArray(this.CurrentInfo) : null;

                // An index beyond either array makes the method return without storing anything
                // and without signalling a redraw.
                if ((meterArrayIndex >= signalArray.Length) || (peakArray != null && meterArrayIndex >= peakArray.Length))
                {
                    return;
                }

                if (signalValue != signalArray[meterArrayIndex])
                {
                    signalArray[meterArrayIndex] = signalValue;
                    // Assigning through the ref-returning delegate points UpdateInfo's field at
                    // CurrentInfo's array. The thread therefore sees every meter's latest value,
                    // not just this one.
                    getSignalMeterValueArray(this.UpdateInfo) = signalArray;
                }
                // Peak values are only tracked when a peak accessor is given; the peakValue
                // argument is otherwise ignored.
                if (peakArray != null && peakValue != peakArray[meterArrayIndex])
                {
                    peakArray[meterArrayIndex] = peakValue;
                    getPeakMeterValueArray!(this.UpdateInfo) = peakArray;
                }
            }

            Update();
        }

        /// <summary>
        /// This function calculates the level values produced by the componentGainReductionLimit METER_LED_BAR protocol.
        /// Each (except the last and on-off) segment is divided up into equally-sized fractional slots. The exceptions
        /// are done outside this function.
        /// </summary>
        protected static double[] BuildChannelDynamicsMeterSegmentLevels(
            double[] fullSegmentValues,
            double assumedNextSegmentLevel,
            double[] fractionalSegmentValues)
        {
            // The assumed next level is appended so the last real segment has an end point to
            // interpolate toward. The assumed level itself is never added to the result.
            List<double> segments = fullSegmentValues.Concat(new[] { assumedNextSegmentLevel }).ToList();

            var resultList = new List<double>();
            for (int segment = 1; segment < segments.Count; segment++)
            {
                //               |
                // 0.25 -------| |
                //             |-|
                //               |
                //             |-|
                //       -1 -----
                //             |-|
                //               |
                //             |-|
                // segment 1 |-|--
                //             |-|
                // 1.0 -------| |
                // segment 0 -----
                //             |-|
                //               |

                /* In the above diagram, the segment being currently calculated has a starting (top) value of .25, a ending (bottom) value
                 * of 1.0 and an amount of .75 (bottom - top). We must place fractionalSegmentValues.Length values evenly spaced
                 * between top and bottom exclusive.
                 *
                 * To do so, we exploit the fact that this is .25, .5 and .75 for a length 3 array. We build the spaced values
                 * by initially adding the starting value, then for each fraction value, adding up to .75 of that to the previous value
                 * worked out. The result is .25 + .75 * .25, .25 + .75 * .50 and .25 + .75 * .75, which gives .4375, .625 and .8125.*/

                double startValue = segments[segment - 1];
                // For example, take fullSegmentValues {1.0, 0.25}, assumedNextSegmentLevel -1 and
                // fractions {.25, .5, .75}. The first segment yields 1.0, .8125, .625, .4375, and
                // the second yields .25, -.0625, -.375, -.6875. Each input segment gives 1 +
                // fractions.Length values, and an empty fullSegmentValues gives an empty result.
                double diff = segments[segment] - startValue;

                resultList.Add(startValue);
                foreach (double fraction in fractionalSegmentValues)
                {
                    resultList.Add(startValue + (diff * fraction));
                }
            }
            return resultList.ToArray();
        }

        /// <summary>
        /// A byte is used, with the strip index mask setting sub-bits to true.
        /// </summary>
        protected void UpdateByteBitfieldValue(
            string loggingIdentifier,
            ValueEventArgs? e, int stripIndex, int maxStripIndex, GetBitfieldByte getBitfieldByte)
        {
            PriroraAssert.Assert((stripIndex < maxStripIndex), $"Invalid strip index when setting bitmask for {loggingIdentifier}");
            PriroraAssert.Assert((stripIndex < 8), $"Strip index must be a valid index into a byte for {loggingIdentifier}");
            // Each strip owns one bit of the byte. For example, stripIndex 3 gives mask 8 (binary
            // 00001000), and the assert above restricts stripIndex to bits 0 to 7.
            byte stripIndexMask = (byte)(1 << stripIndex);

            bool newBit;
            if (e is null)
            {
                byte? bitfieldValues = getBitfieldByte(DefaultInfo);
                PriroraAssert.Assert(bitfieldValues.HasValue, "m_defaultInfo should never have null fields");
                // Null args take this strip's bit from the default byte rather than the whole
                // byte.
                newBit = ((bitfieldValues & stripIndexMask) != 0);
            }
            else if (e is LedValueEventArgs ledValueEventArgs)
            {
                // Off and Dim clear the bit, as in UpdateBoolFromLedOrBoolArgs.
                newBit = ledValueEventArgs.LedStatus is not LedStatus.Off and not LedStatus.Dim;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateBitmaskValue Received unexpected args {e} from {loggingIdentifier}. Expected led args");
                return;
            }

            // Both overloads converge here, so the set-or-clear and change detection live in one
            // place.
            UpdateByteBitfieldValue(loggingIdentifier, newBit, stripIndex, maxStripIndex, getBitfieldByte);
        }

        /// <summary>
        /// A byte is used, with the strip index mask setting sub-bits to true.
        /// </summary>
        protected void UpdateByteBitfieldValue(
            string loggingIdentifier,
            bool bitState, int stripIndex, int maxStripIndex, GetBitfieldByte getBitfieldByte)
        {
            PriroraAssert.Assert((stripIndex < maxStripIndex), $"Invalid strip index when setting bitmask for {loggingIdentifier}");
            PriroraAssert.Assert((stripIndex < 8), $"Strip index must be a valid index into a byte for {loggingIdentifier}");
            byte stripIndexMask = (byte)(1 << stripIndex);

            lock (CurrentAndUpdateInfoLock)
            {
                ref byte? currentByte = ref getBitfieldByte(this.CurrentInfo);
                // Kept so that only a real change to the byte marks it as pending. For example,
                // setting bit 3 on 0x05 gives 0x0D and marks it, while setting it on 0x0D changes
                // nothing.
                byte? previous = currentByte;

                PriroraAssert.Assert(currentByte.HasValue, "m_currentInfo should never have null fields");

                ref byte? updateByte = ref getBitfieldByte(this.UpdateInfo);

                if (bitState)
                {
                    currentByte |= stripIndexMask;
                }
                else
                {
                    // Clears only this strip's bit. With mask 8, ~8 as a byte is 0xF7, so 0x0D
                    // becomes 0x05 and the other strips' bits are kept.
                    currentByte &= (byte)~stripIndexMask;
                }
                if (currentByte != previous)
                {
                    updateByte = currentByte;
                }

                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateBitmaskValue for {loggingIdentifier} updated to '{currentByte}'.");
            }

            Update();
        }

        /// <summary>
        /// Sets the strings value of a string array at a stripIndex, range checks and asserts index is valid.
        /// </summary>
        /// <param name="loggingIdentifier">string.</param>
        /// <param name="e">ValueEventArgs.</param>
        /// <param name="stripIndex">int.</param>
        /// <param name="getStringArray">GetStringArray.</param>
        protected void UpdateStringArrayValue(
            string loggingIdentifier,
            ValueEventArgs? e,
            int stripIndex,
            GetStringArray getStringArray,
            bool acceptIntValue = false)
        {
            // The length of the default array defines the valid strip range, as in the enum-array
            // overload.
            int expectedStringsCount = getStringArray(DefaultInfo)!.Length;

            PriroraAssert.Assert((stripIndex < expectedStringsCount), $"Invalid strip index when setting bitmask for {loggingIdentifier}");

            string? displayStringValue;
            if (e is null)
            {
                string?[]? defaultInfoStrings = getStringArray(DefaultInfo);
                PriroraAssert.Assert(defaultInfoStrings != null, "DefaultInfo should never have null fields");
                // Null args fall back to this strip's default string.
                displayStringValue = defaultInfoStrings![stripIndex];
            }
            else if (e is TextValueEventArgs textValueEventArgs)
            {
                displayStringValue = textValueEventArgs.TxtValue ?? string.Empty;
            }
            else if (acceptIntValue && e is IntValueEventArgs intValueEventArgs)
            {
                displayStringValue = intValueEventArgs.ToDisplayString();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateStringArrayValue Received unexpected args {e} for {loggingIdentifier}. Expected text args");
                return;
            }


            UpdateStringArrayValue(loggingIdentifier, displayStringValue!, stripIndex, getStringArray);
        }

        protected void UpdateStringArrayValue(
            string loggingIdentifier,
            string displayText,
            int stripIndex,
            GetStringArray getStringArray)
        {
            int expectedStringsCount = getStringArray(DefaultInfo)!.Length;

            PriroraAssert.Assert((stripIndex < expectedStringsCount), $"Invalid strip index when setting bitmask for {loggingIdentifier}");

            lock (CurrentAndUpdateInfoLock)
            {
                string?[]? currentStrings = getStringArray(this.CurrentInfo);
                PriroraAssert.Assert(currentStrings != null, "m_currentInfo should never have null fields");
                ref string?[]? updateInfoStrings = ref getStringArray(this.UpdateInfo);

                // Strings compare by value here, so resending the same text only signals a redraw;
                // it does not mark the array as pending.
                if (displayText != currentStrings![stripIndex])
                {
                    currentStrings[stripIndex] = displayText;
                    if (updateInfoStrings == null)
                    {
                        updateInfoStrings = getStringArray(DefaultInfo);
                    }
                    // UpdateInfo's field ends up referencing CurrentInfo's array, so every strip's
                    // current text is pending, not only the one that changed.
                    updateInfoStrings = currentStrings;
                }
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateStringArrayValue for {loggingIdentifier} updated to {displayText} on strip {stripIndex}.");

            Update();
        }

        #endregion Update values helpers

        #region Build/send LCD string helper

        /// <summary>
        /// Designed for arrays from the thread's update copy, where a null entry means that strip
        /// has nothing new. Only non-null entries are sent, each with its strip index as a byte.
        /// </summary>
        protected void SendChangedStringValues(
            string?[] updateInfoStrings,
            int numStrips,
            SendStringToLcd sendStringToLcdDelegate,
            bool convertToUpperCase = false)
        {
            PriroraAssert.Assert(updateInfoStrings.Length == numStrips, "Invalid number of entries for SendChangedStringValues");
            for (byte i = 0; i < numStrips; ++i)
            {
                string? text = updateInfoStrings[i];
                if (text != null)
                {
                    if (convertToUpperCase)
                    {
                        // Upper-casing uses the current culture, so results can differ between
                        // cultures for some letters.
                        text = text.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                    }

                    sendStringToLcdDelegate(i, text);
                }
            }
        }

        #endregion Build/send LCD string helper
        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already released what is needed, so a finalizer call would add
            // nothing.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of member objects that can be unilaterally removed.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            // Repeated calls do nothing after the first. The update thread is not joined, so it
            // may still be mid-pass when Dispose returns.
            if (!m_disposed)
            {
                if (canDisposeManagedResources)
                {
                    // After this, the update thread's next wait on the disposed event ends its loop.
                    // Because the thread is a background thread, it does not keep the process
                    // alive.
                    m_doUpdateResetEvent?.Dispose();
                }

                m_disposed = true;
            }
        }

        #endregion Dispose
    }
    // ReSharper restore UnusedMethodReturnValue.Global
    // ReSharper restore UnusedMember.Local
    // ReSharper restore UnusedMember.Global
}
