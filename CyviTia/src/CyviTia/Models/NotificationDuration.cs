namespace CyviTia.Models
{
    /// <summary>
    /// Продолжительность отображения уведомления
    /// </summary>
    public enum NotificationDuration
    {
        //сверхкраткое сообщение
        VeryShort = 0,

        //краткое сообщение
        Short = 1,

        //среднее сообщение
        Medium = 2,

        //длинное сообщение
        Long = 3,

        //очень длинное сообщение
        VeryLong = 4,

        //максимально длинное сообщение
        ExtraLong = 5
    }
}
