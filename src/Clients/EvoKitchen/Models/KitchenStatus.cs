namespace Clients.EvoKitchen.Models
{
    /// <summary>
    /// Статус точки: сколько минут ей осталось стоять на стопе и на бусте, и коэффициент буста
    /// </summary>
    public class KitchenStatus
    {
        public int PausedFor { get; set; }

        public int BoostedFor { get; set; }

        public float BoostRatio { get; set; }
    }
}
