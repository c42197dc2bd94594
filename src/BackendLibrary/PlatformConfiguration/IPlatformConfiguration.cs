using System.Collections.Generic;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.PlatformConfiguration
{
    /// <summary>
    /// Aggregates all platform-specific properties.
    /// Such as application version, device ID and so on
    /// </summary>
    public interface IPlatformConfiguration
    {
        /// <summary>
        /// Id Устройства
        /// </summary>
        string DeviceId { get; }

        /// <summary>
        /// Id устройства android - serial номер
        /// </summary>
        string DeviceIdAndroid { get; }

        /// <summary>
        /// Id устройства - IdentifierForVendor. Используется как id устройства, только на iPhone.
        /// </summary>
        string DeviceIdIphoneForVendor { get; }

        /// <summary>
        /// Включено ли отслеживание рекламы на iPhone
        /// </summary>
        bool IphoneAdTrackingEnabled { get; }

        /// <summary>
        /// Список IMEI всех стоящих Sim карт, до 3 включительно. Может быть пустым
        /// </summary>
        List<string> ImeiList { get; set; }

        /// <summary>
        /// Проверяет подключено ли устройство через прокси-сервер. Если подключен через прокси - метод вернет true.
        /// </summary>
        /// <returns>
        /// <c>true</c> - Устройство подключено через прокси
        /// <c>false</c> - Устройство НЕ подключено через прокси
        /// </returns>
        bool IsConnectedViaProxy();

        /// <summary>
        /// Fingerprint телефона - для Android
        /// </summary>
        string AndroidFingerprint { get; }

        /// <summary>
        /// Производитель телефона - для Android
        /// </summary>
        string AndroidManufacturer { get; }

        /// <summary>
        /// Оператор сотовой связи - для Android
        /// </summary>
        string AndroidOperator { get; }

        /// <summary>
        /// Root права на Android
        /// </summary>
        bool IsAndroidDeviceRooted { get; }

        /// <summary>
        /// Mac Address сетевой платы Android устройства
        /// </summary>
        string AndroidMacAddress { get; }

        /// <summary>
        /// ID сим карты Android устройства
        /// </summary>
        string AndroidSimId { get; }

        /// <summary>
        /// Установлено ли приложение на SD карту Android устройства
        /// </summary>
        bool IsAndroidInstalledOnSdCard { get; }

        /// <summary>
        /// ОС(например Android)
        /// </summary>
        string OSName { get; }

        /// <summary>
        /// Версия ОС(4,8, 7)
        /// </summary>
        string OSVersion { get; }

        /// <summary>
        /// Версия платформы(ios, android). 4 - Андроид, 3 - айфон
        /// </summary>
        int PlatformNumber { get; }

        /// <summary>
        /// Версия приложения. Для 2.7.15 вернет 2715
        /// </summary>
        string ApplicationVersion { get; }

        /// <summary>
        /// Версия сборки
        /// </summary>
        int BuildVersion { get; }

        /// <summary>
        /// Id партнера
        /// </summary>
        int PartnerId { get; }

        /// <summary>
        /// Тестовая ли сборка
        /// </summary>
        bool IsDebugConfiguration { get; }

        /// <summary>
        /// Id языка, которое будет подставлено по дефолту
        /// </summary>
        int DefaultLanguageId { get; }

        /// <summary>
        /// Возвращает включена ли передача данных по сотовой сети
        /// </summary>
        /// <returns>
        /// <c>true</c> - Cellular Data включен
        /// <c>false</c> - Cellular Data выключен
        /// </returns>
        bool IsCellularDataEnabled();

        /// <summary>
        /// Проверяет включен ли сетевой адаптер WiFi
        /// </summary>
        /// <returns>
        /// <c>true</c> - сетевой адаптер WiFi включен
        /// <c>false</c> - сетевой адаптер WiFi выключен
        /// </returns>
        bool IsWiFiEnabled();

        /// <summary>
        /// Проверяет подключен ли девайс к сети вай фай
        /// </summary>
        /// <returns>
        /// <c>true</c> - подключен
        /// <c>false</c> - не подключен
        /// </returns>
        bool IsConnectedViaWiFi();

        /// <summary>
        /// Устанавливает обработчик события отключения/подключения к сети
        /// </summary>
        void SetNetworkChangesHandler();

        /// <summary>
        /// Получает ширину экрана
        /// </summary>
        /// <returns>Ширину экрана в пикселях</returns>
        int GetScreenWidthPx();

        /// <summary>
        /// Получает высоту экрана
        /// </summary>
        /// <returns>Высоту экрана в пикселях</returns>
        int GetScreenHeightPx();

        /// <summary>
        /// Получает глубину экрана
        /// </summary>
        /// <returns>Глубину экрана в пикселях</returns>
        int GetScreenDepthPx();

        /// <summary>
        /// Получает размер иконки будеущего купона
        /// </summary>
        ImageSize GetPreviewIconSize();

        /// <summary>
        /// спешлы на мейнскрине - триггеры, такси, и тд
        /// </summary>
        ImageSize GetSpecialCardImageSize();

        /// <summary>
        /// Возвращает ширину, высоту, и макс. кол-во символов в строке для описания кард
        /// </summary>
        /// <returns>Возвращает размер картинки для карты</returns>
        ImageSize GetCardImageSize();

        /// <summary>
        /// заголовок родительской секции
        /// </summary>
        ImageSize GetParentSectionHeaderImageSize();

        /// <summary>
        /// заголовок дочерней секции
        /// </summary>
        ImageSize GetChildSectionHeaderImageSize();

        /// <summary>
        /// Получает размер категории меню
        /// </summary>
        ImageSize GetMenuCategoryImageSize();

        /// <summary>
        /// Получает размер цифе мелкого карточки меню
        /// </summary>
        ImageSize GetMenuItemPreviewImageSize();

        /// <summary>
        /// Получает размер крупного изображения карточки меню
        /// </summary>
        ImageSize GetMenuItemBigImageSize();       
    }
}
