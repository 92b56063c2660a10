using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    // Static meter format converter class.
    public static class MeterFormatConverter
    {
        // A class representing all the meter source for a single bar for the meter display.
        // At present this is just a list and a label but we may wish to add other information.
        // In principle this could show Solo from individual inputs meaning Bars could be solo'd separately.
        // It's certainly cleaner than our previous attepts at this.
        // N.B. This needs some kind of factory.
        public class SingleMeterBarInfo
        {
            private string m_label;

            /// <summary>
            /// Left null unless a creator sets it. The converters in this file always set it,
            /// although ProcessAllToOneDisplay may set it to an empty string.
            /// </summary>
            public string Label
            {
                get { return m_label; }
                set{ m_label = value; }
            }

            /// <summary>
            /// The list is created with the object and cannot be replaced, only filled. One
            /// source's entry may appear in more than one bar, for example a centre source in both
            /// L and R.
            /// </summary>
            public List<MeterEntry> MeterEntries
            {
                get { return m_meterEntries; }
            }

            readonly List<MeterEntry> m_meterEntries = new List<MeterEntry>();
        }

        // The main function used to convert the text based Meter Prepare data into a usable numerical format to allow
        // the the GUI to display them.
        // maxDisplayBars is the number of bars being displayed being sent by the GUI. This represent the numbers of
        // bars and does not take into account things like SBUS, B-Mix etc. Similarly the secondaryDisplayBars is the
        // maximum number of bars being sent by the gui to act as a secondary meter.
        // useLargestPossibleFormat controls whether the gui will fall back to smaller bar formats. This should
        // generally be false but in certain circumstances Bar formating can not occur properly due to a specific
        // display option (see below) but the GUI really desires a smaller format. In this case the GUI will want to
        // use the next size down. At present (v7.? with Matrix meters, 40 bars) this only happens for Stereo formats
        // which can display 24 or 40 bars but can only show 40 bars in formats greater than 1.33m
        // N.B. It would be so much neater to split the parameter and folder sections of the Prepare Data into sections
        public static void ProcessPrepareData(PrepareEventArgs prepareEventArgs, int maxDisplayBars,
            int maxSecondaryDisplayBars, out List<SingleMeterBarInfo> displayBars,
            out List<SingleMeterBarInfo> secondaryDisplayBars, bool useLargestPossibleFormat = false)
        {
            // Both lists start as null so that every path, including the failed cast, ends with
            // the empty-list fallback below.
            displayBars = secondaryDisplayBars = null;

            var meterPrepareEventArgs = prepareEventArgs as MeterPrepareEventArgs;

            // Any type other than MeterPrepareEventArgs only raises an assert. Both outputs then
            // come back empty instead of an exception being thrown.
            if (meterPrepareEventArgs == null)
                PriroraAssert.Assert(false, "MeterFormatConverter.ProcessPrepareData given invalid prepare data of type " +
                    prepareEventArgs.GetType());
            else
            {
                List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo = meterPrepareEventArgs.SourceInfoList;
                
                // Check to see if all the data fits into the max displayBars bars or,
                // if we are asking for largest possible format, there are less sources than bar.
                if (meterPrepareSourceInfo.Count <= maxDisplayBars && !useLargestPossibleFormat)
                    displayBars = ProcessOneToOneDisplay(meterPrepareSourceInfo);
                else 
                {
                    // The upper-layer split only happens when the caller asks for secondary bars.
                    // Otherwise every source, whatever its Z, goes into the primary display.
                    if (maxSecondaryDisplayBars > 0)
                    {
                        List<MeterPrepareEventArgs.SourceInfo> topSourceInfo = new List<MeterPrepareEventArgs.SourceInfo>();
                        List<MeterPrepareEventArgs.SourceInfo> zSourceInfo = new List<MeterPrepareEventArgs.SourceInfo>();
                        
                        foreach (var sourceInfo in meterPrepareSourceInfo)
                        {
                            // Only a strictly positive ZPos counts as upper layer. A ZPos of zero
                            // or below stays in the primary display.
                            if (sourceInfo.FormattingInfo.ZPos > 0.0)
                                zSourceInfo.Add(sourceInfo);
                            else
                                topSourceInfo.Add(sourceInfo);
                        }

                        displayBars =
                            ProcessMeterDisplay(topSourceInfo, maxDisplayBars, useLargestPossibleFormat);
                        secondaryDisplayBars = 
                            ProcessMeterDisplay(zSourceInfo, maxSecondaryDisplayBars, useLargestPossibleFormat, true);
                    }
                    else
                    {
                        displayBars =
                            ProcessMeterDisplay(meterPrepareSourceInfo, maxDisplayBars, useLargestPossibleFormat);
                    }
                }
            }

            // Ensure we always return valid lists.
            if (displayBars == null)
                displayBars = new List<SingleMeterBarInfo>();
                
            if (secondaryDisplayBars == null)
                secondaryDisplayBars = new List<SingleMeterBarInfo>();
        }
        
        // old signature - used when don't care about secondary display bars/ upper layer.
        public static List<SingleMeterBarInfo> ProcessPrepareData(int maxDisplayBars, PrepareEventArgs prepareEventArgs,
            bool useLargestPossibleFormat = false)
        {
            List<SingleMeterBarInfo> displayBars, secondaryDisplayBars;
            // Passing 0 secondary bars turns off the Z split, so every source lands in the
            // returned primary list.
            ProcessPrepareData(prepareEventArgs, maxDisplayBars, 0, out displayBars, out secondaryDisplayBars, useLargestPossibleFormat);
            return displayBars;
        }
        
        // The start of our conversion as used in all formats other than OneToOne.
        private static List<SingleMeterBarInfo> ProcessMeterDisplay(
            List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo, int maxBars,
            bool useLargestPossibleFormat, bool upperSources = false)
        {
            List<SingleMeterBarInfo> displayBars;
            var numberOfBarsNeeded = meterPrepareSourceInfo.Count;

            // Only bother with calls for less than maxBars when useLargestPossibleFormat is false.
            // Only if number needed and number max are exactly the same at this stage move to OneToOne.
            if (numberOfBarsNeeded == maxBars || (numberOfBarsNeeded < maxBars && !useLargestPossibleFormat))
            {
                displayBars = ProcessOneToOneDisplay(meterPrepareSourceInfo);
            }
            else if (maxBars >= 6 && !upperSources)
            {
                displayBars = Process51Display(meterPrepareSourceInfo);
            }
            else if (maxBars >= 4)
            {
                displayBars = Process40Display(meterPrepareSourceInfo, upperSources);
            }
                // A (rare) 2.2+ case where a main left/right layer has H extra metering.
            else if (maxBars >= 2)
            {
                displayBars = ProcessStereoDisplay(meterPrepareSourceInfo, upperSources);
            }
            else
            {
                // Handles maxBars of 1, and also 0 or below. The result is still one bar holding
                // every source.
                displayBars = ProcessAllToOneDisplay(meterPrepareSourceInfo, upperSources);
            }
            return displayBars;
        }

        // This simple conversion is used in all formats where the data can be represented without any conversion.
        // N.B. this is likely to be common.
        private static List<SingleMeterBarInfo> ProcessOneToOneDisplay(
            List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo)
        {
            List<SingleMeterBarInfo> displayBars = new List<SingleMeterBarInfo>();

            // Makes one bar per source in source order, using each source's label. An empty source
            // list gives an empty bar list.
            foreach (var sourceInfo in meterPrepareSourceInfo)
            {
                var newBar = new SingleMeterBarInfo { Label = sourceInfo.FormattingInfo.Label };
                newBar.MeterEntries.Add(sourceInfo.MeterEntry);
                displayBars.Add(newBar);
            }

            return displayBars;
        }

        // Used for Stereo or 5.2 formats where there are more sources than available bars. Combines all the sources
        // into a single bar.
        private static List<SingleMeterBarInfo> ProcessAllToOneDisplay(
            List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo, bool upperSources = false)
        {
            // Main-layer sources get an empty label rather than null.
            var middleLayerBar = new SingleMeterBarInfo {Label = upperSources ? "T" : string.Empty};

            foreach (var sourceInfo in meterPrepareSourceInfo)
            {
                middleLayerBar.MeterEntries.Add(sourceInfo.MeterEntry);
            }

            // Always exactly one bar, even if there are no sources.
            return new List<SingleMeterBarInfo> { middleLayerBar };
        }

        // Used for Stereo, or 5.2 formats where there are less sources than available bars. Splits all the sources
        // into two bars for left right.
        private static List<SingleMeterBarInfo> ProcessStereoDisplay(
            List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo, bool upperSources = false)
        {
            var displayBars = new List<SingleMeterBarInfo>();
            var leftBar = new SingleMeterBarInfo {Label = upperSources ? "Lt" : "L"};
            displayBars.Add(leftBar);
            var rightBar = new SingleMeterBarInfo {Label = upperSources ? "Rt" : "R"};
            displayBars.Add(rightBar);

            foreach (MeterPrepareEventArgs.SourceInfo sourceInfo in meterPrepareSourceInfo)
            {
                // For Stereo components are on both sides of centre so bot are added
                if (sourceInfo.FormattingInfo.XPos <= 0)
                {
                    leftBar.MeterEntries.Add(sourceInfo.MeterEntry);
                }
                if (sourceInfo.FormattingInfo.XPos >= 0)
                {
                    rightBar.MeterEntries.Add(sourceInfo.MeterEntry);
                }
            }

            return displayBars;
        }

        // Used for 4/4/2 formats where we have Front and Rear channels. As we can't separate out these channels we
        // need three left, right pairs. The third one is used for all the components to the left of the listener 
        // and the right of the listener. It is a bit smart the way it decides where to put the centre components
        // but this makes it easier for the GUI.
        // N.B. Perhaps this should be a switch
        private static List<SingleMeterBarInfo> Process40Display(
            List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo, bool upperSources = false)
        {
            var displayBars = new List<SingleMeterBarInfo>();
            var leftFrontBar = new SingleMeterBarInfo {Label = upperSources ? "Ltf" : "L"};
            displayBars.Add(leftFrontBar);
            var rightFrontBar = new SingleMeterBarInfo {Label = upperSources ? "Rtf" : "R"};
            displayBars.Add(rightFrontBar);
            var leftRearBar = new SingleMeterBarInfo {Label = upperSources ? "Ltr" : "Ls"};
            displayBars.Add(leftRearBar);
            var rightRearBar = new SingleMeterBarInfo {Label = upperSources ? "Rtr" : "Rs"};
            displayBars.Add(rightRearBar);
            

            foreach (MeterPrepareEventArgs.SourceInfo sourceInfo in meterPrepareSourceInfo)
            {
                MeterSourceFormattingInfo formattingInfo = sourceInfo.FormattingInfo;
                // Only a YPos of exactly zero counts as front. Any other value, including a
                // negative one, goes to the rear bars.
                bool front = (formattingInfo.YPos == 0);

                // Centre sources at XPos 0 go to both the left and the right bar of their front or
                // rear pair.
                if (formattingInfo.XPos <= 0)
                {
                    if (front)
                    {
                        leftFrontBar.MeterEntries.Add(sourceInfo.MeterEntry);
                    }
                    else
                    {
                        leftRearBar.MeterEntries.Add(sourceInfo.MeterEntry);
                    }
                }

                if (formattingInfo.XPos >= 0)
                {
                    if (front)
                    {
                        rightFrontBar.MeterEntries.Add(sourceInfo.MeterEntry);
                    }
                    else
                    {
                        rightRearBar.MeterEntries.Add(sourceInfo.MeterEntry);
                    }
                }
            }

            return displayBars;
        }

        // 5.2 format has its own code as it's a bit more complex splitting out all 6 sources accordingly. There is
        // a special case here for mono. This is very different to all the other special cases. See comments below.
        private static List<SingleMeterBarInfo> Process51Display(
            List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo)
        {
            // The bar order is fixed as L, R, C, LF, Ls, Rs. The GUI receives these six bars in
            // that order whatever sources arrive.
            var displayBars = new List<SingleMeterBarInfo>();
            var leftBar = new SingleMeterBarInfo{Label = "L"};
            displayBars.Add(leftBar);
            var rightBar = new SingleMeterBarInfo{Label = "R"};
            displayBars.Add(rightBar);
            var centreBar = new SingleMeterBarInfo{Label = "C"};
            displayBars.Add(centreBar);
            var lfeBar = new SingleMeterBarInfo{Label = "LF"};
            displayBars.Add(lfeBar);
            var leftSurroundBar = new SingleMeterBarInfo{Label = "Ls"};
            displayBars.Add(leftSurroundBar);
            var rightSurroundBar = new SingleMeterBarInfo{Label = "Rs"};
            displayBars.Add(rightSurroundBar);            

            foreach (MeterPrepareEventArgs.SourceInfo sourceInfo in meterPrepareSourceInfo)
            {
                MeterSourceFormattingInfo formattingInfo = sourceInfo.FormattingInfo;

                // LFE sources are matched by component type alone and their position is ignored.
                if (formattingInfo.ComponentType == FormatComponentType.SubComponent) // LFE
                {
                    lfeBar.MeterEntries.Add(sourceInfo.MeterEntry);
                }
                // This is a bit of a special case for mono display mode. We handle two different situations:

                // Non-mono display - The XPos in this case will only be either -1 for left or 1 for right
                // N.B. The front panel has a checkbox that either forces displayed sources to mono or not. This
                // decides global mode and comes from Console2 itself

                // Now sources that may be displayed in mono we have a switch on the rear panel. This is displayed in
                // Console 2 and stored within Console 2. It results in several messages to the GUI including the list
                // of sources to display (via the MeterPrepare Msg) and the list of positions to dusplay. It would be
                // easy to just set the format to Stereo or some other fixed format but this would mean the GUI would
                // display comonents in that format. For example you could get L C R sources in a 5.2 layout
                // but dislayed in the L Ls R Rs order. The MeterSource position stuff would no longer work. To fix
                // this the 5.2 MeterSourceList command has a -m flag to indicate the configuration is in mono. With
                // this code we spread sources in mono to placed assuming LR display as they look 'best' to the eye.
                // N.B. It ought to be possible to make this work with Core. This is because of the nature of Solo
                // which is get in odd ways when mono is involved.
                else if (formattingInfo.ComponentType == FormatComponentType.Primary)
                {
                    // In the YPos 0 layer, XPos 0 gets its own centre bar. In the other layer,
                    // XPos 0 is shared between Ls and Rs.
                    if (formattingInfo.YPos == 0) // Middle Layer L C R
                    {
                        if (formattingInfo.XPos < 0)
                            leftBar.MeterEntries.Add(sourceInfo.MeterEntry);
                        else if (formattingInfo.XPos > 0)
                            rightBar.MeterEntries.Add(sourceInfo.MeterEntry);
                        else
                            centreBar.MeterEntries.Add(sourceInfo.MeterEntry);
                    }
                    else // Top Layer
                    {
                        if (formattingInfo.XPos <= 0)
                        {
                            leftSurroundBar.MeterEntries.Add(sourceInfo.MeterEntry);
                        }
                        if (formattingInfo.XPos >= 0)
                        {
                            rightSurroundBar.MeterEntries.Add(sourceInfo.MeterEntry);
                        }
                    }
                }
            }

            return displayBars;
        }
    }
}
