using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services
{
    /// <summary>
    /// Сервис локализации
    /// </summary>
    /// <seealso cref="Plugin.Sdk.Wpf.Services.ResourceService" />
    public class SimpleResourceService : ResourceService
    {
        /// <summary>
        /// Флаг, указывающий на темную тему
        /// </summary>
        protected override bool IsDarkTheme => false;

        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        public SimpleResourceService()
        {
            Load();
        }
    }
}
