namespace Clients.EvoKitchen.Models
{
    /// <summary>
    /// Настройки точки на сервере Braleria Kitchen
    /// </summary>
    public class Settings
    {
        public bool UpdateMenuEnabled { get; set; }
    }
}
