namespace AccSer.Models
{
    /// <summary>
    /// A captcha from the server: Key is sent back with the typed value, Image is the picture's address.
    /// </summary>
    public class CaptchaInfoModel
    {
        public string Key { get; set; }
        public string Image { get; set; }
    }
}
