/*
 * Turns meter, timecode, EQ-curve and low-bar events into values the display can show, and stores
 * them in two places: CurrentInfo and UpdateInfo. Each handler first checks that its page or layer
 * is showing and returns early if not. It then converts the incoming dB levels, tile counts,
 * strings or LED states into display units. The new value is written to both CurrentInfo and
 * UpdateInfo inside CurrentAndUpdateInfoLock, directly or through the shared MeterUpdated,
 * UpdateStringArrayValue and UpdateByteBitfieldValue helpers. Low-bar handling also keeps a
 * per-strip law and prepare data under m_barValuesLock, which LowBarValuePrepared fills and
 * LowBarValueUpdated reads.
 */
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public partial class Uf1LargeDisplay : QuanoViaControl<Uf1LargeDisplayUpdateInfo, Uf1LargeDisplayLatestValues>
    {
        #region METERS
        #region RTA Meters
        /// <remarks>Format: [bar index]: Sig value, pk value</remarks>
        private void RtaMeterUpdated(int rtaBarIndex, bool shouldTurnOff, double signalValuedB, double peakValuedB, bool overload)
        {
            // Updates are dropped while the RTA page is not showing, so stale bars are not written
            // into the shared arrays.
            if (!IsShowingRta()) return;
            // The peak-hold setting is read under the lock and then used outside it, so the whole
            // update works from one consistent value.
            MeterPluginRtaPeakHold? currentPeakHoldValue;
            lock (CurrentAndUpdateInfoLock)
            {
                currentPeakHoldValue = CurrentInfo.m_rtaMeterPeakHold;
            }
            // Each RTA bar takes two slots: the even slot holds signal with peak, and the odd slot
            // holds the peak level alone. For example, bar 3 uses slots 6 and 7.
            int meterArrayIndex = rtaBarIndex * 2;
            var rtaPerceivedVu = shouldTurnOff || currentPeakHoldValue == MeterPluginRtaPeakHold.RtaPerceivedVuOff;  // if to show perceived vu value we find the peak hold value and it is off, we can swap in the informaiton.
            // The magnitude of a negative dB level is used as the tile count, so -24 dB becomes 24
            // tiles.
            byte siganlTileCount = (byte)(shouldTurnOff ? -120 : Math.Abs(signalValuedB));
            // The peak is blanked when the bar is off or peak hold is set to perceived VU, so the
            // odd slot then shows no peak.
            byte peakTileCount = (byte)(rtaPerceivedVu ? -120 : Math.Abs(peakValuedB));
            MeterUpdated(siganlTileCount, peakTileCount, meterArrayIndex, info => ref info.m_rtaMeterValues);
            // The peak value is passed as the signal of the second slot, with a peak of 0.
            MeterUpdated(peakTileCount, 0, meterArrayIndex + 1, info => ref info.m_rtaMeterValues);
        }
        #endregion

        #region RTA Numerical Meter
        /// <summary>
        /// Levels of -120 dB or below show "-inf". Levels down to -100 dB are rounded to whole
        /// numbers to fit the width, for example -105.4 becomes "-105". Anything above -100 dB
        /// keeps one decimal, for example -12.34 becomes "-12.3". Invariant culture keeps the
        /// decimal point independent of the machine's locale.
        /// </summary>
        private static string GetMeterTextForDecibelLevel(double value)
        {
            if (value <= -120) //infinity
            {
                return "-inf";
            }
            else if (value <= -100)
            {
                return value.ToString("N0", CultureInfo.InvariantCulture);
            }
            return value.ToString("F1", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fills three text slots for the selected RTA band: slot 0 holds the band label, slot 1
        /// the signal text and slot 2 the peak text.
        /// </summary>
        private void RtaMeterTextUpdated(int rtaBarIndex, bool shouldTurnOff, double signalValuedB, double peakValuedB, bool overload)
        {
            if (!IsShowingRta()) return;

            MeterPluginRtaSelectedBand selectedBand;
            lock (CurrentAndUpdateInfoLock)
            {
                selectedBand = CurrentInfo.m_rtaSelectedBand.Value;
            }

            // A turn-off on any bar clears the signal and peak text, not only a turn-off on the
            // selected bar. The band label in slot 0 is left as it is.
            if (selectedBand == 0 || shouldTurnOff) // i.e. not set
            {
                UpdateStringArrayValue("RtaMeterText", string.Empty, 1, info => ref info.m_meterValueStringArray);
                UpdateStringArrayValue("RtaMeterText", string.Empty, 2, info => ref info.m_meterValueStringArray);
                return;
            }

            // Band enum values count from 1 while bar indices count from 0, so band value 5
            // matches bar index 4. Text from every other bar is ignored.
            if(rtaBarIndex == ((int)selectedBand) - 1)
            {
                string signalString = GetMeterTextForDecibelLevel(signalValuedB);
                string peakString = GetMeterTextForDecibelLevel(peakValuedB);
                UpdateStringArrayValue("RtaMeterText", selectedBand.ToShortDescription(true), 0, info => ref info.m_meterValueStringArray);// e.g. '125'
                UpdateStringArrayValue("RtaMeterText", signalString, 1, info => ref info.m_meterValueStringArray); //DB as Text
                UpdateStringArrayValue("RtaMeterText", peakString, 2, info => ref info.m_meterValueStringArray); //PK as Text
            }
        }
        #endregion

        #region VU/PPM Meters
        /// <param name="meterArrayIndex"> 0-based meter array index e.g. 0, 1, </param>
        private void VuPpmMeterUpdated(int meterArrayIndex, byte signalTileByte, byte peakTileByte, bool overloadCurrent, bool overloadInfiniteHold)
        {
            // The tile bytes arrive already scaled, so they go straight to the VU/PPM value and
            // peak-hold arrays at the given meter slot.
            if (!IsShowingVuPpm()) return;

            MeterUpdated(signalTileByte, peakTileByte, meterArrayIndex, info => ref info.m_meterValues, info => ref info.m_meterPeakHoldValues);
        }

        private void VuPpmMeterTextUpdated(int meterArrayIndex, string signalDbString, string maxDbString, bool overload, bool overloadInfinite)
        {
            if (!IsShowingVuPpm()) return;

            // Each meter owns two adjacent string slots (signal, then max) and two adjacent
            // overload bits (current, then infinite hold). For example, meter 1 uses string slots
            // 2 and 3 and overload bits 2 and 3.
            int baseMeterArrayIndex = meterArrayIndex * 2;
            UpdateStringArrayValue("VuPpmLeftMono", signalDbString, baseMeterArrayIndex, info => ref info.m_meterValueStringArray);
            UpdateStringArrayValue("VuPpmLeftRight", maxDbString, baseMeterArrayIndex + 1, info => ref info.m_meterValueStringArray);
            UpdateByteBitfieldValue("MeterOverload", overload, 2*meterArrayIndex, 4, info => ref info.m_metersOverloadValues);
            UpdateByteBitfieldValue("MeterOverload", overloadInfinite, 2 * meterArrayIndex + 1, 4, info => ref info.m_metersOverloadValues);
        }
        #endregion

        #region Lissajous Meters
        /// <summary>
        /// An empty list clears the whole Lissajous payload. A non-empty list overwrites only its
        /// first Count entries, and later entries keep their earlier values.
        /// </summary>
        private void LissajousMeterUpdated(IReadOnlyList<double> brightnessValues)
        {
            if (!IsShowingMeterOverview())
            {
                return;
            }
            if(brightnessValues.Count != 0)
            {
                lock (CurrentAndUpdateInfoLock)
                {
                    for (int i = 0; i < brightnessValues.Count; i++)
                    {
                        // Each brightness is a fraction scaled by MaxBrightnessValue, and the cast
                        // to byte drops the fractional part.
                        CurrentInfo.m_lissajousData[i] = (byte)(brightnessValues[i] * MaxBrightnessValue);
                    }
                    // UpdateInfo is given the same array reference as CurrentInfo, not a separate
                    // copy.
                    UpdateInfo.m_lissajousData = CurrentInfo.m_lissajousData;
                }
            }else if(brightnessValues.Count == 0)
            {
                lock (CurrentAndUpdateInfoLock)
                {
                    for (int i = 0; i < MaxLissajousPayloadSize; i++)
                    {
                        CurrentInfo.m_lissajousData[i] = 0;
                    }
                    UpdateInfo.m_lissajousData = CurrentInfo.m_lissajousData;
                }
            }
        }
        #endregion

        #region Meter Overview Corellation meter
        private void CorrelationUpdated(int meterArrayIndex, bool shouldTurnOff, double correlation, double unused1, bool unused2)
        {
            if (!IsShowingMeterOverview()) return;
            // Maps correlation from -1..1 onto a signed position of -48..48, with 0 when the meter
            // is off. For example, 0.5 gives (0.5+1)*(96/2)-48 = 24. Values outside -1..1 are
            // clamped to the ends, so 1.3 gives 48.
            sbyte sContainerPosition = (sbyte)(shouldTurnOff ? 0 : Math.Round(RemapValueToRange(correlation, -1, 1, -48, 48)));
            lock (CurrentAndUpdateInfoLock)
            {
                CurrentInfo.m_correlation = sContainerPosition;
                UpdateInfo.m_correlation = sContainerPosition;
            }
            Update();
        }
        #endregion

        #region Meter Overview Stereo Balance meter
        private void StereoBalanceUpdated(int meterArrayIndex, bool shouldTurnOff, double stereoBalance, double unused1, bool unused2)
        {
            if (!IsShowingMeterOverview()) return;
            // Uses the same -1..1 to -48..48 mapping as the correlation meter. For example, a
            // balance of -0.25 gives (0.75*48)-48 = -12.
            sbyte sContainerPosition = (sbyte)(shouldTurnOff ? 0 : Math.Round(RemapValueToRange(stereoBalance, -1, 1, -48, 48)));
            lock (CurrentAndUpdateInfoLock)
            {
                CurrentInfo.m_stereoBalance = sContainerPosition;
                UpdateInfo.m_stereoBalance = sContainerPosition;
            }
            Update();
        }
        #endregion

        /// <summary>
        /// Linear interpolation that clamps inputs outside the source range to the nearest target
        /// bound. The assertion guards against a zero-width source range, which would divide by
        /// zero. The local names are crossed, but the factor computed is target span over source
        /// span.
        /// </summary>
        private double RemapValueToRange(double sourceValue, double sourceRangeMin, double sourceRangeMax, double targetRangeMin, double targetRangeMax)
        {
            PriroraAssert.Assert(!sourceRangeMax.Equals(sourceRangeMin));

            double sourceRange = targetRangeMax - targetRangeMin;
            double targetRange = sourceRangeMax - sourceRangeMin;
            if (sourceRangeMin <= sourceValue && sourceValue <= sourceRangeMax)
            {
                return (sourceValue - sourceRangeMin) * (sourceRange / targetRange) + targetRangeMin;
            }
            else if (sourceRangeMin > sourceValue)
            {
                return targetRangeMin;
            }
            return targetRangeMax;
        }

        #region Bar Peak Meter
        /// <param name="meterArrayIndex"> 0-based meter array index (0 or 1) - left or right side </param>
        private void BarPeakMeterUpdated(int meterArrayIndex, byte signalTileByte, byte peakTileByte, bool overload, bool overloadInfinite)
        {
            if (!IsShowingMeterOverview()) return;

            // Signal goes to the peak array and peak goes to the peak-hold array, both with a
            // second argument of 0. Only the infinite-hold overload bit is set here; the current
            // overload bit is set by BarPeakMeterTextUpdated.
            MeterUpdated(signalTileByte, 0, meterArrayIndex, info => ref info.m_meterPeakValues);
            MeterUpdated(peakTileByte, 0, meterArrayIndex, info => ref info.m_meterPeakHoldValues);
            UpdateByteBitfieldValue("MeterOverload", overloadInfinite, 2 * meterArrayIndex + 1, 4, info => ref info.m_metersOverloadValues);
        }
        #endregion

        #region Bar RMS Meter
        /// <param name="meterArrayIndex"> 0-based meter array index (0 or 1) - left or right side </param>
        private void BarRmsMeterUpdated(int meterArrayIndex, byte signalTileByte, byte peakTileByte, bool overloadCurrent, bool overloadInfiniteHold)
        {
            if (!IsShowingMeterOverview()) return;

            // Only the signal level is stored for RMS bars. The peak and overload arguments are
            // ignored.
            MeterUpdated(signalTileByte, 0, meterArrayIndex, info => ref info.m_meterValues);
        }
        #endregion

        #region Bar Peak Meter Text
        private void BarPeakMeterTextUpdated(int meterArrayIndex, string signaldBString, string peakdBString, bool overload, bool overloadInfiniteHold)
        {
            if (!IsShowingMeterOverview()) return;

            // Slot layout of the overview text array: 0 is the combined peak max, 1 and 2 are peak
            // signals, 3 is the combined RMS max, and 4 and 5 are RMS signals. Any index other
            // than 0 maps to the second slot.
            int baseMeterArrayIndex = meterArrayIndex == 0 ? 1 : 2; //Selects the signal values in the array; ugly but works. 1 = sig 1, 2 = sig 2.
            UpdateStringArrayValue("BarPeakMeterSignal", signaldBString, baseMeterArrayIndex, info => ref info.m_meterValueStringArray);
            // Sets the current overload bit (even position) for this side. The infinite-hold bit
            // at the odd position comes from BarPeakMeterUpdated.
            UpdateByteBitfieldValue("MeterOverload", overload, 2 * meterArrayIndex, 4, info => ref info.m_metersOverloadValues);
        }

        private void BarPeakMeterCombinedPeakLevelTextUpdated(int meterArrayIndex, string signaldBString, string peakdBString, bool overload, bool infiniteOverload)
        {
            if (!IsShowingMeterOverview()) return;
            // Only the peak string is used, and it always goes to slot 0 whatever meterArrayIndex
            // is.
            UpdateStringArrayValue("BarPeakMeterMax", peakdBString, 0, info => ref info.m_meterValueStringArray);
        }
        #endregion

        #region Uf1 Bar RMS Meter Text
        private void BarRmsMeterTextUpdated(int meterArrayIndex, string signaldBString, string peakdBString, bool overload, bool overloadInfiniteHold)
        {
            if (!IsShowingMeterOverview()) return;

            // Left/mono maps to slot 4 and any other index to slot 5, matching the layout noted
            // for the peak text.
            int baseMeterArrayIndex = meterArrayIndex == 0 ? 4 : 5; //Selects the signal values in the array; ugly but works. 4 = sig 1, 5 = sig 2.
            UpdateStringArrayValue("BarPeakMeterLeftMono", signaldBString, baseMeterArrayIndex, info => ref info.m_meterValueStringArray);
        }

        private void BarRmsMeterCombinedPeakLevelTextUpdated(int meterArrayIndex, string signaldBString, string peakdBString, bool overload, bool infiniteOverload)
        {
            if (!IsShowingMeterOverview()) return;
            // Only the peak string is used, and it always goes to slot 3 whatever meterArrayIndex
            // is.
            UpdateStringArrayValue("BarRmsMeterMax", peakdBString, 3, info => ref info.m_meterValueStringArray);
        }
        #endregion
        #endregion //Meters

        #region Timecode
        /// <summary>
        /// currentBytes and updateBytes are ref parameters, so the caller passes the actual fields
        /// to set. A null event resets them to defaultBytes. Other event types are logged and leave
        /// both unchanged.
        /// </summary>
        private void TimecodeUpdated(string loggingIdentifier, ValueEventArgs e, byte[] defaultBytes, ref byte[] currentBytes, ref byte[] updateBytes, int numDigits)
        {
            byte[] newBytes;
            if (e == null)
            {
                newBytes = defaultBytes;
            }
            else if (e is TextValueEventArgs textValueEvent)
            {
                var bytes = new List<byte>();
                // Leading and trailing spaces are removed before glyph lookup, so padding does not
                // count towards the length used in the lookahead check.
                string textValue = textValueEvent.TxtValue.TrimStart(' ');
                textValue = textValue.TrimEnd(' ');
                int textValueLength = textValue.Length;
                int charidx = 0;
                foreach (char c in textValue)
                {
                    // Characters missing from s_supportedTimecodeChars produce no glyph and are
                    // skipped. charidx still advances, so it keeps tracking the position in the
                    // text.
                    if (s_supportedTimecodeChars.ContainsKey("" + c))
                    {
                        byte glyphValue = s_supportedTimecodeChars["" + c];
                        // A glyph switches to its dotted variant, keyed as the character plus ".",
                        // when the next character is unsupported and is not the last character of
                        // the text. For example, a digit followed by an unsupported separator in
                        // mid-string shows as that digit with a dot, if a dotted glyph exists.
                        if (charidx + 1 < textValueLength - 1 && !s_supportedTimecodeChars.ContainsKey("" + textValue[charidx + 1]))
                        {
                            if (s_supportedTimecodeChars.TryGetValue("" + c + ".", out byte newGlyphValue))
                            {
                                glyphValue = newGlyphValue;
                            }
                        }
                        bytes.Add(glyphValue);
                    }
                    ++charidx;
                }

                // The result always has exactly numDigits bytes: extra glyphs on the right are cut
                // off, and short results are padded with 0x00 on both sides.
                if (bytes.Count > numDigits)
                {
                    bytes.RemoveRange(numDigits, bytes.Count - numDigits);
                }
                else if (bytes.Count < numDigits)
                {
                    int numZeroes = (numDigits - bytes.Count);
                    // Odd padding puts the extra zero at the front. For example, numDigits 8 with
                    // 5 glyphs gives 3 zeros, 2 before and 1 after. With 4 zeros, the split is 2
                    // and 2.
                    int midgetAmount = numZeroes % 2 == 1 ? (numZeroes + 1) / 2 : numZeroes / 2;
                    bytes.InsertRange(0, Enumerable.Repeat((byte)0x00, midgetAmount));
                    bytes.AddRange(Enumerable.Repeat((byte)0x00, numZeroes - midgetAmount));
                }

                newBytes = bytes.ToArray();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"TimecodeUpdated {loggingIdentifier} received unexpected args {e}. Expected text value event args");
                return;
            }
            lock (CurrentAndUpdateInfoLock)
            {
                // Both fields receive the same array instance.
                currentBytes = newBytes;
                updateBytes = newBytes;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"TimecodeUpdated {loggingIdentifier} updated.");
            Update();
        }

        #endregion

        #region EQ
        /// <summary>
        /// A null event restores the default scale. An EQCurveDataPrepareEventArgs copies the
        /// suggested dB range and the frequency range into both structures. In both cases IsUpdated
        /// is set, so the new scale is flagged. Any other event type changes nothing, but Update()
        /// is still called.
        /// </summary>
        private void EQCurvePrepared(string loggingIdentifier, PrepareEventArgs e, EQGraphScaleData defaultInfo, ref EQGraphScaleData currentVals, ref EQGraphScaleData updateVals)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "EQCurvePrepared called with loggingIdentifier: " + loggingIdentifier +".");
            if (e == null)
            {
                lock (CurrentAndUpdateInfoLock)
                {
                    currentVals = defaultInfo;
                    currentVals.IsUpdated = true;
                    updateVals = defaultInfo;
                    updateVals.IsUpdated = true;
                }
            }else if (e is EQCurveDataPrepareEventArgs prepEvent)
            {
                lock (CurrentAndUpdateInfoLock)
                {
                    currentVals.MinDbVal = prepEvent.SuggestedMinDb;
                    currentVals.MaxDbVal = prepEvent.SuggestedMaxDb;
                    currentVals.MinXPos = prepEvent.MinFrequency;
                    currentVals.MaxXPos = prepEvent.MaxFrequency;
                    currentVals.IsUpdated = true;
                    updateVals.MinDbVal = prepEvent.SuggestedMinDb;
                    updateVals.MaxDbVal = prepEvent.SuggestedMaxDb;
                    updateVals.MinXPos = prepEvent.MinFrequency;
                    updateVals.MaxXPos = prepEvent.MaxFrequency;
                    updateVals.IsUpdated = true;
                }
            }
            Update();
        }

        private void EQGraphDataDisplayChanged(string loggingIdentifier, ValueEventArgs e, IReadOnlyList<float> defaultFloats, ref IReadOnlyList<float> currentFloats, ref IReadOnlyList<float> updateFloats)
        {
            s_trace.TraceEvent(TraceEventType.Verbose,0, "EQGraphDataDisplayChanged called with loggingIdentifier: " + loggingIdentifier + ".");
            if (e == null)
            {
                lock (CurrentAndUpdateInfoLock)
                {
                    currentFloats = defaultFloats;
                    updateFloats = defaultFloats;
                }
                Update();
            }else if (e is EQCurveDataValueEventArgs updateEvent)
            {
                lock (CurrentAndUpdateInfoLock)
                {
                    // ToList takes a snapshot of the plot points, so later changes to the event's
                    // sequence do not reach the display. updateFloats shares that same list.
                    currentFloats = updateEvent.DbResponsePlotPoints.ToList();
                    updateFloats = currentFloats;
                }
                Update();
            }
            else
            {
                // Unexpected argument types are only logged, and Update() is not called on this
                // path.
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"EQGraphDataDisplayChanged {loggingIdentifier} received unexpected args {e}. Expected EQCurveDataValueEventArgs args");
            }
        }
        #endregion
        
        #region Chan strip Comp
        private void ChanStripCompMeterUpdated(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue)
        {
            lock (CurrentAndUpdateInfoLock)
            {
                // The lock is released on return, and nothing is written unless the channel-strip
                // layer is in Compressor sub-mode.
                if (CurrentInfo.m_layerOption != LayerOption.Chanstrip || CurrentInfo.m_pluginLayoutSubMode != NcGraphicsPluginLayoutSubMode.Compressor)
                {
                    return;//Don't display the comp meter if it isn't active
                }
            }
            // The strip index doubles as the meter slot, so only strips 0 to 3 and leg 0 are
            // expected.
            PriroraAssert.Assert(stripIndex < 4, "Invalid strip index when setting Comp meter values");
            PriroraAssert.Assert(leg == 0, "Invalid leg when setting Comp meter values");
            MeterUpdated(signalSegmentValue, peakSegmentValue, stripIndex, info => ref info.m_compMeterValues);
        }
        #endregion
        #region Chan strip Gate
        private void ChanStripGateMeterUpdated(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue)
        {
            lock (CurrentAndUpdateInfoLock)
            {
                // This gate meter uses the same check as the compressor meter: it writes only in
                // channel-strip layer with Compressor sub-mode.
                if (CurrentInfo.m_layerOption != LayerOption.Chanstrip || CurrentInfo.m_pluginLayoutSubMode != NcGraphicsPluginLayoutSubMode.Compressor)
                {
                    return;//Don't display the gate meter if it isn't active
                }
            }
            PriroraAssert.Assert(stripIndex < 4, "Invalid strip index when setting Gate meter values");
            PriroraAssert.Assert(leg == 0, "Invalid leg when setting Gate meter values");
            MeterUpdated(signalSegmentValue, peakSegmentValue, stripIndex, info => ref info.m_gateMeterValues);
        }
        #endregion

        #region Low Bar
        /// <summary>
        /// A law is built only for real-valued prepare data; for other kinds it is set to null.
        /// LowBarValueUpdated then falls back to the strip's default bar value. The prepare data
        /// itself is kept so the null-point check can use it later.
        /// </summary>
        private void LowBarValuePrepared(PrepareEventArgs e, int stripIndex)
        {
            PriroraAssert.Assert(stripIndex < 4, "Invalid strip index when preparing low bar value");
            var newModeSet = BarValueDisplayModeHelpers.GetBarValueDisplayMode(e);
            lock (m_barValuesLock)
            {
                m_barValueLaws[stripIndex] = e is RealPrepareEventArgs ? LawBuilder.MakeMeALaw(e, 1.0, 0.0, 0.25) : null;

                m_barValuePrepareData[stripIndex] = e;
            }
            // The two locks are taken one after the other, never nested.
            lock (CurrentAndUpdateInfoLock)
            {
                // A change of display mode also resets that strip's bar value to its default, so a
                // value drawn for the old mode is not shown in the new one.
                if (newModeSet != CurrentInfo.m_barDisplayModes[stripIndex])
                {
                    CurrentInfo.m_barDisplayModes[stripIndex] = newModeSet;
                    UpdateInfo.m_barDisplayModes = CurrentInfo.m_barDisplayModes;
                    //new bar mode. Reset the bar value back to its default
                    CurrentInfo.m_lowBarValues[stripIndex] = DefaultInfo.m_lowBarValues[stripIndex];
                    UpdateInfo.m_lowBarValues = CurrentInfo.m_lowBarValues;
                }
            }
            Update();
        }

        private void LowBarValueUpdated(ValueEventArgs e, int stripIndex)
        {
            PriroraAssert.Assert(stripIndex < 4, "Invalid strip index when setting low bar value");
            ushort bitField;

            // In LED-ring input, bit i is set for each lit LED i, and bit 15 (0x8000) is set when
            // the centre LED is lit. For example, states [true, false, true] with the centre lit
            // give 0x0005 | 0x8000 = 0x8005. If there are more states than MaxBrightnessValue, the
            // field stays 0.
            if (e is DawLedRingValueEventArgs usValue)
            {
                var states = usValue.GetIndividualLedStates();

                var pCenter = usValue.CentreLedState;
                bitField = 0;
                if (states.Count <= MaxBrightnessValue)
                {
                    for (int ledIdx = 0; ledIdx < states.Count; ledIdx++)
                    {
                        if (states[ledIdx])
                        {
                            bitField |= (ushort)(1 << ledIdx);
                        }
                    }
                    if (pCenter)
                    {
                        bitField |= 0x8000;
                    }
                }
            }
            else if (e is RealValueEventArgs rvdArgs)
            {
                RealPrepareEventArgs rvdPrepare = null;
                ILaw law;
                lock (m_barValuesLock)
                {
                    law = m_barValueLaws[stripIndex];
                    rvdPrepare = m_barValuePrepareData[stripIndex] as RealPrepareEventArgs;
                }
                BarValueDisplayMode mode;
                lock (CurrentAndUpdateInfoLock)
                {
                    mode = CurrentInfo.m_barDisplayModes[stripIndex];
                }
                // The strip's law maps the real value to a control level. A missing law gives
                // null, and the strip's default bar value is used instead.
                double? gslevel = law?.FunctionToControl(rvdArgs.RealValue);
                if (gslevel != null)
                {
                    // The null-point test needs the stored real prepare data. Without it, the
                    // value is treated as not at the null point.
                    var isAtNull = rvdPrepare != null && DisplayNullValue.RealValueIsAtNullPoint(rvdPrepare, rvdArgs);
                    bitField = NcUf8GraphicsLowZoneModeHelpers.GetUf8GraphicsBarValue(mode, gslevel.Value, isAtNull);
                }
                else
                {
                    bitField = DefaultInfo.m_lowBarValues[stripIndex];
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"LowBarValueUpdated: Received unexpected args {e}. Expected DawLedRingValueEventArgs or RealValueEventArgs args");
                return;
            }
            lock (CurrentAndUpdateInfoLock)
            {
                // The stored value and UpdateInfo change only when the bit field differs, but
                // Update() is called either way.
                if (bitField != CurrentInfo.m_lowBarValues[stripIndex])
                {
                    CurrentInfo.m_lowBarValues[stripIndex] = bitField;
                    UpdateInfo.m_lowBarValues = CurrentInfo.m_lowBarValues;
                }
            }
            Update();
        }
        #endregion
    }
}
