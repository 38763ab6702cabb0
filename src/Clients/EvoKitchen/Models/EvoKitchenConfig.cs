namespace Clients.EvoKitchen.Models
{
    /// <summary>
    /// Конфигурация плагина: адрес сервера Braleria Kitchen и токен точки (id группы терминалов)
    /// </summary>
    public class EvoKitchenConfig
    {
        public string Server { get; set; }

        public string Token { get; set; }
    }
}
