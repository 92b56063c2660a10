namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// The contrast of one LCD of a tile, found by the LCD's Index.
    /// </summary>
    public class LcdDisplaySetting
    {
        public int Index { get; set; }

        public int Contrast { get; set; }

        public LcdDisplaySetting() {}

        public LcdDisplaySetting(int index, int contrast)
        {
            Index = index;
            Contrast = contrast;
        }
    }
}
