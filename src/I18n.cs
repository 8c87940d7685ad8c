/*
 * Holds the application's user-interface text in five languages and turns a text key into the
 * string for the selected language. Translate reads the shared CurrentLanguage field and looks the
 * key up in the private Strings table. If that language has no text it uses the Ukrainian text,
 * and if the key is unknown it returns the key itself, optionally filling {0}-style placeholders.
 * LanguageNames and LanguageCodes supply labels for language choices, and GetWebsiteUrl builds a
 * per-language website address with optional campaign tracking parameters. Everything is static,
 * so setting CurrentLanguage once changes the output of every later Translate call across the
 * program.
 */
using System;
using System.Collections.Generic;

namespace FitmentDesk
{
    /// <summary>
    /// Static holder that is never instantiated. All of its state lives in static fields,
    /// initialised in textual order when the type is first touched. Collection initialisers call
    /// Add, so a repeated key in any of the dictionaries below throws during initialisation. The
    /// first use of any member would then fail with a TypeInitializationException.
    /// </summary>
    public static class I18n
    {
        /// <summary>
        /// Language that Translate uses for every lookup, defaulting to "uk". It is compared
        /// case-sensitively against the inner dictionary keys, so only the exact lower-case codes
        /// uk, en, de, pl and ru select a matching text. A value such as "EN" or "ua" falls through
        /// to the Ukrainian fallback, and null makes Translate throw. It is a plain public field
        /// with no validation or change notification, so text displayed earlier keeps its old
        /// language until it is translated again.
        /// </summary>
        public static string CurrentLanguage = "uk";
        /// <summary>
        /// The five codes that key the tables below; they match the keys of LanguageNames and
        /// LanguageCodes and the inner keys of the Strings entries. readonly fixes only the array
        /// reference, so its elements can still be overwritten. Adding a language means adding it
        /// here, in both dictionaries, in GetWebsiteUrl's switch and in each Strings entry.
        /// Otherwise Translate hands back Ukrainian text for it and GetWebsiteUrl sends it to the
        /// root page.
        /// </summary>
        public static readonly string[] SupportedLanguages = new[] { "uk", "en", "de", "pl", "ru" };
        
        /// <summary>
        /// Display labels for the languages, keyed by the same lower-case codes. Each label is a
        /// flag emoji followed by the language's own name, so it reads the same whatever
        /// CurrentLanguage is. The indexer throws KeyNotFoundException for any other key, including
        /// "ua" and upper-case forms such as "EN". As with the other readonly fields, only the
        /// reference is fixed and the contents can still be changed.
        /// </summary>
        public static readonly Dictionary<string, string> LanguageNames = new Dictionary<string, string>
        {
            { "uk", "🇺🇦 Українська" },
            { "en", "🇬🇧 English" },
            { "de", "🇩🇪 Deutsch" },
            { "pl", "🇵🇱 Polski" },
            { "ru", "🇷🇺 Русский" }
        };

        /// <summary>
        /// Short upper-case labels per language code. Four of them are simply the code upper-cased.
        /// The exception is Ukrainian, whose code uk maps to UA. GetLanguageCode needs this table
        /// only for that difference, because its fallback already upper-cases any unlisted input.
        /// </summary>
        public static readonly Dictionary<string, string> LanguageCodes = new Dictionary<string, string>
        {
            { "uk", "UA" },
            { "en", "EN" },
            { "de", "DE" },
            { "pl", "PL" },
            { "ru", "RU" }
        };

        /// <summary>
        /// Returns a short upper-case label for a language code in any letter case. Traced: "uk" or
        /// "UK" gives "UA" from the table, and "de" gives "DE". An unlisted "fr" falls through and
        /// gives "FR". "ua" is not a key, so it also falls through, and upper-casing turns it into
        /// "UA". null gives an empty string rather than throwing.
        /// </summary>
        public static string GetLanguageCode(string lang)
        {
            // The null check must run first, because lang.ToLower() would throw on null. ToLower
            // and ToUpper without arguments use the current culture, so the case mapping follows
            // the machine's locale settings.
            if (lang != null && LanguageCodes.ContainsKey(lang.ToLower()))
                return LanguageCodes[lang.ToLower()];
            // Fallback for anything not in LanguageCodes: the input upper-cased, or "" when lang
            // is null through the null-coalescing operator.
            return (lang ?? "").ToUpper();
        }

        /// <summary>
        /// Builds the website address for a language, with an optional query string for campaign
        /// tracking. The language selects the path, and utmContent, when non-empty, is the only
        /// tracking value that varies between calls. For example, GetWebsiteUrl("EN", "footer")
        /// lower-cases EN and picks the English page. It then appends the fixed tracking parameters
        /// ending in utm_content=footer.
        /// </summary>
        public static string GetWebsiteUrl(string lang, string utmContent = null)
        {
            // Assigned on every branch of the switch, including default, so the
            // definite-assignment rule is satisfied before the value is used below.
            string baseUrl;
            // Lower-cases the input so "DE" and "de" reach the same case, and treats a null
            // language as "uk" instead of throwing. Unlike Translate, this comparison is therefore
            // case-insensitive.
            switch (lang != null ? lang.ToLower() : "uk")
            {
                // Ukrainian is reached both through its language code uk and through ua, the
                // lower-cased form of what GetLanguageCode returns for it. Either spelling leads
                // to the root page.
                case "uk":
                case "ua":
                    // Only the root address ends in a slash; the per-language paths below do not.
                    // An appended query therefore follows a slash here but follows the language
                    // segment directly for the other languages.
                    baseUrl = "https://vehicle-data.example/";
                    break;
                // Each remaining supported language gets a path segment named after its code. A
                // code added to SupportedLanguages without a case here would reach default and get
                // the root page.
                case "ru":
                    baseUrl = "https://vehicle-data.example/ru";
                    break;
                case "en":
                    baseUrl = "https://vehicle-data.example/en";
                    break;
                case "de":
                    baseUrl = "https://vehicle-data.example/de";
                    break;
                case "pl":
                    baseUrl = "https://vehicle-data.example/pl";
                    break;
                // Any other value, such as "fr" or an empty string, gets the same root page as
                // Ukrainian; unknown languages raise no error.
                default:
                    baseUrl = "https://vehicle-data.example/";
                    break;
            }

            // IsNullOrEmpty means both null and "" skip tracking and return the bare page address.
            // A whitespace-only value such as " " still passes the check and is escaped to %20.
            if (!string.IsNullOrEmpty(utmContent))
            {
                // The source, medium and campaign parameters are fixed literals, and only
                // utm_content varies. Uri.EscapeDataString percent-encodes the value so spaces,
                // ampersands or equals signs cannot break the query. For example, "pdf report"
                // becomes "pdf%20report" and "a&b" becomes "a%26b". The query is concatenated
                // directly onto baseUrl, which works because none of the base addresses above
                // carries a query of its own.
                return baseUrl + "?utm_source=fitment_desk&utm_medium=desktop_app&utm_campaign=fitment_api&utm_content=" + Uri.EscapeDataString(utmContent);
            }
            // Reached when no tracking value was supplied.
            return baseUrl;
        }

        private static readonly Dictionary<string, Dictionary<string, string>> Strings = new Dictionary<string, Dictionary<string, string>>
        {
            // App general strings
            { "app_title", new Dictionary<string, string>{ { "uk", "Fitment Desk" }, { "en", "Fitment Desk" }, { "de", "Fitment Desk" }, { "pl", "Fitment Desk" }, { "ru", "Fitment Desk" } } },
            { "app_subtitle", new Dictionary<string, string>{ 
                { "uk", "Автомобільна довідкова система API (Шини, Мотошини, Диски, Двірники, АКБ)" }, 
                { "en", "Automotive Reference API System (Tires, Moto Tires, Wheels, Wipers, Batteries)" },
                { "de", "Kfz-Referenz-API-System (Reifen, Motorradreifen, Felgen, Wischer, Batterien)" },
                { "pl", "System referencyjny API dla motoryzacji (Opony, Opony moto, Felgi, Wycieraczki, Akumulatory)" },
                { "ru", "Автомобильная справочная система API (Шины, Мотошины, Диски, Дворники, АКБ)" }
            } },
            { "api_online", new Dictionary<string, string>{ { "uk", "API Онлайн" }, { "en", "API Online" }, { "de", "API Online" }, { "pl", "API Online" }, { "ru", "API Онлайн" } } },
            { "api_offline", new Dictionary<string, string>{ { "uk", "Помилка зв'язку" }, { "en", "Connection Error" }, { "de", "Verbindungsfehler" }, { "pl", "Błąd połączenia" }, { "ru", "Ошибка связи" } } },
            { "api_checking", new Dictionary<string, string>{ { "uk", "Перевірка..." }, { "en", "Checking..." }, { "de", "Prüfung..." }, { "pl", "Sprawdzanie..." }, { "ru", "Проверка..." } } },
            { "demo_badge", new Dictionary<string, string>{ { "uk", "⚡ ДЕМО-РЕЖИМ" }, { "en", "⚡ DEMO MODE" }, { "de", "⚡ DEMO-MODUS" }, { "pl", "⚡ TRYB DEMO" }, { "ru", "⚡ ДЕМО-РЕЖИМ" } } },
            { "limit_remaining", new Dictionary<string, string>{ { "uk", "Залишилось:" }, { "en", "Remaining:" }, { "de", "Verbleibend:" }, { "pl", "Pozostało:" }, { "ru", "Осталось:" } } },
            { "btn_settings", new Dictionary<string, string>{ { "uk", "⚙\uFE0F Налаштування API" }, { "en", "⚙\uFE0F API Settings" }, { "de", "⚙\uFE0F API-Einstellungen" }, { "pl", "⚙\uFE0F Ustawienia API" }, { "ru", "⚙\uFE0F Настройки API" } } },

            // Theme toggle strings
            { "lbl_theme", new Dictionary<string, string>{ { "uk", "Тема:" }, { "en", "Theme:" }, { "de", "Design:" }, { "pl", "Motyw:" }, { "ru", "Тема:" } } },
            { "theme_system", new Dictionary<string, string>{ { "uk", "💻 Авто" }, { "en", "💻 Auto" }, { "de", "💻 Auto" }, { "pl", "💻 Auto" }, { "ru", "💻 Авто" } } },
            { "theme_light", new Dictionary<string, string>{ { "uk", "☀\uFE0F Світла" }, { "en", "☀\uFE0F Light" }, { "de", "☀\uFE0F Hell" }, { "pl", "☀\uFE0F Jasny" }, { "ru", "☀\uFE0F Светлая" } } },
            { "theme_dark", new Dictionary<string, string>{ { "uk", "🌙 Темна" }, { "en", "🌙 Dark" }, { "de", "🌙 Dunkel" }, { "pl", "🌙 Ciemny" }, { "ru", "🌙 Темная" } } },

            // Settings window labels
            { "settings_title", new Dictionary<string, string>{ { "uk", "Параметри підключення до Fitment API" }, { "en", "Fitment API Connection Settings" }, { "de", "Verbindungseinstellungen für Fitment API" }, { "pl", "Ustawienia połączenia z Fitment API" }, { "ru", "Параметры подключения к Fitment API" } } },
            { "lbl_base_url", new Dictionary<string, string>{ { "uk", "Базовий URL:" }, { "en", "Base URL:" }, { "de", "Basis-URL:" }, { "pl", "Bazowy URL:" }, { "ru", "Базовый URL:" } } },
            { "lbl_api_key", new Dictionary<string, string>{ { "uk", "API Токен / Ключ:" }, { "en", "API Token / Key:" }, { "de", "API-Token / Schlüssel:" }, { "pl", "Token / Klucz API:" }, { "ru", "API Токен / Ключ:" } } },
            { "btn_use_demo", new Dictionary<string, string>{ { "uk", "Вставити Демо-ключ" }, { "en", "Insert Demo Key" }, { "de", "Demo-Schlüssel einfügen" }, { "pl", "Wstaw klucz Demo" }, { "ru", "Вставить Демо-ключ" } } },
            { "btn_save_settings", new Dictionary<string, string>{ { "uk", "💾 Зберегти налаштування" }, { "en", "💾 Save Settings" }, { "de", "💾 Einstellungen speichern" }, { "pl", "💾 Zapisz ustawienia" }, { "ru", "💾 Сохранить настройки" } } },
            { "btn_test_conn", new Dictionary<string, string>{ { "uk", "🔄 Перевірити з'єднання" }, { "en", "🔄 Test Connection" }, { "de", "🔄 Verbindung testen" }, { "pl", "🔄 Testuj połączenie" }, { "ru", "🔄 Проверить соединение" } } },
            { "chk_enable_debug", new Dictionary<string, string>{ { "uk", "🐞 Вести журнал діагностики (лог) та показувати кнопку в шапці" }, { "en", "🐞 Enable diagnostic logging and show button in header" }, { "de", "🐞 Diagnoseprotokoll aktivieren und Schaltfläche in Kopfzeile anzeigen" }, { "pl", "🐞 Włącz rejestrowanie diagnostyczne i pokaż przycisk w nagłówku" }, { "ru", "🐞 Вести журнал диагностики (лог) и показывать кнопку в шапке" } } },
            { "msg_saved", new Dictionary<string, string>{ { "uk", "✓ Налаштування збережено локально!" }, { "en", "✓ Settings saved locally!" }, { "de", "✓ Einstellungen lokal gespeichert!" }, { "pl", "✓ Ustawienia zapisane lokalnie!" }, { "ru", "✓ Настройки сохранены локально!" } } },
            { "msg_conn_success", new Dictionary<string, string>{ { "uk", "✓ Успішно! З'єднано за {0} мс" }, { "en", "✓ Success! Connected in {0} ms" }, { "de", "✓ Erfolgreich! Verbunden in {0} ms" }, { "pl", "✓ Sukces! Połączono w {0} ms" }, { "ru", "✓ Успешно! Соединено за {0} мс" } } },

            // Tabs
            { "tab_tires", new Dictionary<string, string>{ { "uk", "🛞 Шини та диски" }, { "en", "🛞 Tires & Wheels" }, { "de", "🛞 Reifen & Felgen" }, { "pl", "🛞 Opony i felgi" }, { "ru", "🛞 Шины и диски" } } },
            { "tab_moto_tires", new Dictionary<string, string>{ { "uk", "🏍\uFE0F Мотошини" }, { "en", "🏍\uFE0F Moto Tires" }, { "de", "🏍\uFE0F Motorradreifen" }, { "pl", "🏍\uFE0F Opony motocyklowe" }, { "ru", "🏍\uFE0F Мотошины" } } },
            { "tab_wipers", new Dictionary<string, string>{ { "uk", "🌧\uFE0F Склоочисники" }, { "en", "🌧\uFE0F Windshield Wipers" }, { "de", "🌧\uFE0F Scheibenwischer" }, { "pl", "🌧\uFE0F Wycieraczki" }, { "ru", "🌧\uFE0F Стеклоочистители" } } },
            { "tab_batteries", new Dictionary<string, string>{ { "uk", "🔋 Акумулятори" }, { "en", "🔋 Batteries" }, { "de", "🔋 Batterien" }, { "pl", "🔋 Akumulatory" }, { "ru", "🔋 Аккумуляторы" } } },
            { "tab_cars", new Dictionary<string, string>{ { "uk", "🔋 АКБ: Легкові" }, { "en", "🔋 Batteries: Cars" }, { "de", "🔋 Batterien: Pkw" }, { "pl", "🔋 Akumulatory: Osobowe" }, { "ru", "🔋 АКБ: Легковые" } } },
            { "tab_moto", new Dictionary<string, string>{ { "uk", "🏍\uFE0F АКБ: Мото" }, { "en", "🏍\uFE0F Batteries: Moto" }, { "de", "🏍\uFE0F Batterien: Motorrad" }, { "pl", "🏍\uFE0F Akumulatory: Moto" }, { "ru", "🏍\uFE0F АКБ: Мото" } } },
            { "tab_trucks", new Dictionary<string, string>{ { "uk", "🚚 АКБ: Вантажні" }, { "en", "🚚 Batteries: Trucks" }, { "de", "🚚 Batterien: Lkw" }, { "pl", "🚚 Akumulatory: Ciężarowe" }, { "ru", "🚚 АКБ: Грузовые" } } },
            { "tab_boats", new Dictionary<string, string>{ { "uk", "⛵ АКБ: Човни" }, { "en", "⛵ Batteries: Boats" }, { "de", "⛵ Batterien: Boote" }, { "pl", "⛵ Akumulatory: Łodzie" }, { "ru", "⛵ АКБ: Лодки" } } },

            // Transport type & fieldset labels
            { "lbl_transport_type", new Dictionary<string, string>{ { "uk", "Тип транспорту" }, { "en", "Vehicle Type" }, { "de", "Fahrzeugtyp" }, { "pl", "Typ pojazdu" }, { "ru", "Тип транспорта" } } },
            { "placeholder_transport", new Dictionary<string, string>{ { "uk", "Оберіть тип..." }, { "en", "Select type..." }, { "de", "Typ wählen..." }, { "pl", "Wybierz typ..." }, { "ru", "Выберите тип..." } } },
            { "transport_cars", new Dictionary<string, string>{ { "uk", "🚗 Легкові авто" }, { "en", "🚗 Passenger Cars" }, { "de", "🚗 Pkw" }, { "pl", "🚗 Samochody osobowe" }, { "ru", "🚗 Легковые авто" } } },
            { "transport_moto", new Dictionary<string, string>{ { "uk", "🏍\uFE0F Мототехніка" }, { "en", "🏍\uFE0F Motorcycles" }, { "de", "🏍\uFE0F Motorräder" }, { "pl", "🏍\uFE0F Motocykle" }, { "ru", "🏍\uFE0F Мототехника" } } },
            { "transport_truck", new Dictionary<string, string>{ { "uk", "🚛 Вантажівки" }, { "en", "🚛 Trucks" }, { "de", "🚛 Lkw" }, { "pl", "🚛 Ciężarówki" }, { "ru", "🚛 Грузовые" } } },
            { "transport_boat", new Dictionary<string, string>{ { "uk", "🚤 Човни та катери" }, { "en", "🚤 Boats & Marine" }, { "de", "🚤 Boote & Marine" }, { "pl", "🚤 Łodzie i motorówki" }, { "ru", "🚤 Лодки и катера" } } },
            { "lbl_brand", new Dictionary<string, string>{ { "uk", "Марка" }, { "en", "Make / Brand" }, { "de", "Marke" }, { "pl", "Marka" }, { "ru", "Марка" } } },
            { "lbl_model", new Dictionary<string, string>{ { "uk", "Модель" }, { "en", "Model" }, { "de", "Modell" }, { "pl", "Model" }, { "ru", "Модель" } } },
            { "lbl_year", new Dictionary<string, string>{ { "uk", "Рік випуску" }, { "en", "Year" }, { "de", "Baujahr" }, { "pl", "Rok produkcji" }, { "ru", "Год выпуска" } } },
            { "lbl_modification", new Dictionary<string, string>{ { "uk", "Модифікація" }, { "en", "Modification" }, { "de", "Modifikation" }, { "pl", "Modyfikacja" }, { "ru", "Модификация" } } },
            { "placeholder_brand", new Dictionary<string, string>{ { "uk", "Оберіть марку..." }, { "en", "Select brand..." }, { "de", "Marke wählen..." }, { "pl", "Wybierz markę..." }, { "ru", "Выберите марку..." } } },
            { "placeholder_model", new Dictionary<string, string>{ { "uk", "Оберіть модель..." }, { "en", "Select model..." }, { "de", "Modell wählen..." }, { "pl", "Wybierz model..." }, { "ru", "Выберите модель..." } } },
            { "placeholder_year", new Dictionary<string, string>{ { "uk", "Оберіть рік..." }, { "en", "Select year..." }, { "de", "Jahr wählen..." }, { "pl", "Wybierz rok..." }, { "ru", "Выберите год..." } } },
            { "placeholder_modification", new Dictionary<string, string>{ { "uk", "Оберіть модифікацію..." }, { "en", "Select modification..." }, { "de", "Modifikation wählen..." }, { "pl", "Wybierz modyfikację..." }, { "ru", "Выберите модифікацию..." } } },
            { "search_placeholder", new Dictionary<string, string>{ { "uk", "Пошук..." }, { "en", "Search..." }, { "de", "Suchen..." }, { "pl", "Szukaj..." }, { "ru", "Поиск..." } } },
            { "no_results", new Dictionary<string, string>{ { "uk", "Нічого не знайдено" }, { "en", "No results found" }, { "de", "Keine Ergebnisse" }, { "pl", "Nie znaleziono wyników" }, { "ru", "Ничего не найдено" } } },
            { "btn_clear", new Dictionary<string, string>{ { "uk", "✕ Очистити" }, { "en", "✕ Clear" }, { "de", "✕ Zurücksetzen" }, { "pl", "✕ Wyczyść" }, { "ru", "✕ Очистить" } } },

            // Loading states & empty statuses
            { "loading_brands", new Dictionary<string, string>{ { "uk", "Завантаження марок..." }, { "en", "Loading brands..." }, { "de", "Marken werden geladen..." }, { "pl", "Ładowanie marek..." }, { "ru", "Загрузка марок..." } } },
            { "loading_models", new Dictionary<string, string>{ { "uk", "Завантаження моделей..." }, { "en", "Loading models..." }, { "de", "Modelle werden geladen..." }, { "pl", "Ładowanie modeli..." }, { "ru", "Загрузка моделей..." } } },
            { "loading_years", new Dictionary<string, string>{ { "uk", "Завантаження років..." }, { "en", "Loading years..." }, { "de", "Jahre werden geladen..." }, { "pl", "Ładowanie lat..." }, { "ru", "Загрузка годов..." } } },
            { "loading_mods", new Dictionary<string, string>{ { "uk", "Завантаження модифікацій..." }, { "en", "Loading modifications..." }, { "de", "Modifikationen werden geladen..." }, { "pl", "Ładowanie modyfikacji..." }, { "ru", "Загрузка модификаций..." } } },
            { "loading_details", new Dictionary<string, string>{ { "uk", "Отримання довідкових даних..." }, { "en", "Fetching reference data..." }, { "de", "Referenzdaten werden abgerufen..." }, { "pl", "Pobieranie danych referencyjnych..." }, { "ru", "Получение справочных данных..." } } },
            { "empty_prompt", new Dictionary<string, string>{ { "uk", "Оберіть марку, модель та модифікацію в панелі фільтрів вище для перегляду довідки." }, { "en", "Select make, model, and modification in the filters panel above to view reference data." }, { "de", "Wählen Sie Marke, Modell und Modifikation in den obigen Filtern aus, um Referenzdaten anzuzeigen." }, { "pl", "Wybierz markę, model i modyfikację w filtrach powyżej, aby zobaczyć dane techniczne." }, { "ru", "Выберите марку, модель и модификацию в панели фильтров выше для просмотра справки." } } },
            { "empty_prompt_moto", new Dictionary<string, string>{ { "uk", "Оберіть марку, модель та рік випуску мотоцикла в панелі фільтрів вище для перегляду розмірів шин." }, { "en", "Select motorcycle make, model, and year in the filters panel above to view tire sizes." }, { "de", "Wählen Sie Motorradmarke, Modell und Baujahr in den obigen Filtern aus, um Reifengrößen anzuzeigen." }, { "pl", "Wybierz markę, model i rok produkcji motocykla w filtrach powyżej, aby zobaczyć rozmiary opon." }, { "ru", "Выберите марку, модель и год выпуска мотоцикла в панели фильтров выше для просмотра размеров шин." } } },

            // Report & Actions
            { "btn_copy_report", new Dictionary<string, string>{ { "uk", "📋 Скопіювати" }, { "en", "📋 Copy" }, { "de", "📋 Kopieren" }, { "pl", "📋 Kopiuj" }, { "ru", "📋 Скопировать" } } },
            { "btn_print_report", new Dictionary<string, string>{ { "uk", "🖨\uFE0F Друк" }, { "en", "🖨\uFE0F Print" }, { "de", "🖨\uFE0F Drucken" }, { "pl", "🖨\uFE0F Drukuj" }, { "ru", "🖨\uFE0F Печать" } } },
            { "btn_pdf_report", new Dictionary<string, string>{ { "uk", "📄 Зберегти в PDF" }, { "en", "📄 Save to PDF" }, { "de", "📄 Als PDF speichern" }, { "pl", "📄 Zapisz do PDF" }, { "ru", "📄 Сохранить в PDF" } } },
            { "msg_pdf_saved", new Dictionary<string, string>{ { "uk", "✓ PDF збережено!" }, { "en", "✓ PDF saved!" }, { "de", "✓ PDF gespeichert!" }, { "pl", "✓ PDF zapisany!" }, { "ru", "✓ PDF сохранен!" } } },
            { "msg_pdf_saved_open", new Dictionary<string, string>{ { "uk", "PDF файл успішно збережено!\nВідкрити його зараз?" }, { "en", "PDF file saved successfully!\nOpen it now?" }, { "de", "PDF-Datei erfolgreich gespeichert!\nJetzt öffnen?" }, { "pl", "Plik PDF został pomyślnie zapisany!\nOtworzyć go teraz?" }, { "ru", "PDF файл успешно сохранен!\nОткрыть его сейчас?" } } },
            { "msg_printed", new Dictionary<string, string>{ { "uk", "✓ Надіслано на друк" }, { "en", "✓ Sent to printer" }, { "de", "✓ An Drucker gesendet" }, { "pl", "✓ Wysłano do druku" }, { "ru", "✓ Отправлено на печать" } } },
            { "msg_copied", new Dictionary<string, string>{ { "uk", "✓ Скопійовано в буфер обміну!" }, { "en", "✓ Copied to clipboard!" }, { "de", "✓ In die Zwischenablage kopiert!" }, { "pl", "✓ Skopiowano do schowka!" }, { "ru", "✓ Скопировано в буфер обмена!" } } },
            { "footer_pricing_link", new Dictionary<string, string>{ { "uk", "Тарифи та детальна інформація" }, { "en", "Pricing & Details" }, { "de", "Tarife & Details" }, { "pl", "Cennik i szczegóły" }, { "ru", "Тарифы и подробная информация" } } },

            // Cards headers
            { "card_wheel_specs", new Dictionary<string, string>{ { "uk", "⚙\uFE0F Параметри кріплення та маточини (PCD / DIA)" }, { "en", "⚙\uFE0F Wheel Mounting & Hub Specs (PCD / DIA)" }, { "de", "⚙\uFE0F Lochkreis & Nabenmaße (PCD / DIA)" }, { "pl", "⚙\uFE0F Rozstaw śrub i piasta (PCD / DIA)" }, { "ru", "⚙\uFE0F Параметры крепления и ступицы (PCD / DIA)" } } },
            { "spec_drilling", new Dictionary<string, string>{ { "uk", "Розболтовка (PCD):" }, { "en", "Bolt Pattern (PCD):" }, { "de", "Lochkreis (PCD):" }, { "pl", "Rozstaw śrub (PCD):" }, { "ru", "Разболтовка (PCD):" } } },
            { "spec_dia", new Dictionary<string, string>{ { "uk", "Діаметр ЦО (DIA):" }, { "en", "Center Bore (DIA):" }, { "de", "Mittenloch (DIA):" }, { "pl", "Otwór centralny (DIA):" }, { "ru", "Диаметр ЦО (DIA):" } } },
            { "spec_bolt", new Dictionary<string, string>{ { "uk", "Кріплення колеса:" }, { "en", "Fastener / Bolt:" }, { "de", "Befestigung / Schraube:" }, { "pl", "Mocowanie / Śruba:" }, { "ru", "Крепление колеса:" } } },
            { "card_factory_tires", new Dictionary<string, string>{ { "uk", "🛞 Заводські розміри шин (OEM)" }, { "en", "🛞 Factory Tire Sizes (OEM)" }, { "de", "🛞 Original-Reifengrößen (OEM)" }, { "pl", "🛞 Fabryczne rozmiary opon (OEM)" }, { "ru", "🛞 Заводские размеры шин (OEM)" } } },
            { "card_tuning_tires", new Dictionary<string, string>{ { "uk", "🔄 Варіанти заміни (Тюнінг шини)" }, { "en", "🔄 Optional Tire Sizes (Tuning)" }, { "de", "🔄 Zulässige Ersatzgrößen (Tuning)" }, { "pl", "🔄 Opcjonalne rozmiary (Tuning)" }, { "ru", "🔄 Варианты замены (Тюнинг шины)" } } },
            { "card_wheels", new Dictionary<string, string>{ { "uk", "🚘 Параметри дисків (Ширина, Виліт ET, DIA)" }, { "en", "🚘 Wheel Rims (Width, Offset ET, DIA)" }, { "de", "🚘 Felgenmaße (Breite, Einpresstiefe ET, DIA)" }, { "pl", "🚘 Parametry felg (Szerokość, Odсадzenie ET, DIA)" }, { "ru", "🚘 Параметры дисков (Ширина, Вылет ET, DIA)" } } },
            { "badge_stock", new Dictionary<string, string>{ { "uk", "Штатно" }, { "en", "Stock" }, { "de", "Serie" }, { "pl", "Fabryczny" }, { "ru", "Штатно" } } },
            { "badge_tuning", new Dictionary<string, string>{ { "uk", "Тюнінг" }, { "en", "Tuning" }, { "de", "Tuning" }, { "pl", "Tuning" }, { "ru", "Тюнинг" } } },
            { "card_wiper_lens", new Dictionary<string, string>{ { "uk", "📏 Довжина склоочисників" }, { "en", "📏 Wiper Blade Lengths" }, { "de", "📏 Wischerblattlängen" }, { "pl", "📏 Długości wycieraczek" }, { "ru", "📏 Длина стеклоочистителей" } } },
            { "wiper_driver", new Dictionary<string, string>{ { "uk", "Водійський двірник:" }, { "en", "Driver Side Wiper:" }, { "de", "Fahrerseite:" }, { "pl", "Wycieraczka kierowcy:" }, { "ru", "Водительский дворник:" } } },
            { "wiper_passenger", new Dictionary<string, string>{ { "uk", "Пасажирський двірник:" }, { "en", "Passenger Side Wiper:" }, { "de", "Beifahrerseite:" }, { "pl", "Wycieraczka pasażera:" }, { "ru", "Пассажирский дворник:" } } },
            { "wiper_rear", new Dictionary<string, string>{ { "uk", "Задній двірник:" }, { "en", "Rear Window Wiper:" }, { "de", "Heckscheibenwischer:" }, { "pl", "Tylna wycieraczka:" }, { "ru", "Задний дворник:" } } },
            { "card_wiper_mount", new Dictionary<string, string>{ { "uk", "🔧 Тип кріплення (Адаптер)" }, { "en", "🔧 Mount Adapter Type" }, { "de", "🔧 Befestigungstyp (Adapter)" }, { "pl", "🔧 Typ mocowania (Adapter)" }, { "ru", "🔧 Тип крепления (Адаптер)" } } },
            { "card_battery_specs", new Dictionary<string, string>{ { "uk", "⚡ Характеристики акумулятора" }, { "en", "⚡ Battery Specifications" }, { "de", "⚡ Batterieeigenschaften" }, { "pl", "⚡ Specyfikacja akumulatora" }, { "ru", "⚡ Характеристики аккумулятора" } } },
            { "battery_capacity", new Dictionary<string, string>{ { "uk", "Ємність:" }, { "en", "Capacity:" }, { "de", "Kapazität:" }, { "pl", "Pojemność:" }, { "ru", "Емкость:" } } },
            { "battery_polarity", new Dictionary<string, string>{ { "uk", "Полярність:" }, { "en", "Polarity:" }, { "de", "Polarität:" }, { "pl", "Biegunowość:" }, { "ru", "Полярность:" } } },
            { "card_battery_sizes", new Dictionary<string, string>{ { "uk", "📐 Габаритні розміри корпусу (Д×Ш×В)" }, { "en", "📐 Case Dimensions (L×W×H)" }, { "de", "📐 Gehäuseabmessungen (L×B×H)" }, { "pl", "📐 Wymiary obudowy (Dł×Szer×Wys)" }, { "ru", "📐 Габаритные размеры корпуса (Д×Ш×В)" } } },
            { "size_main", new Dictionary<string, string>{ { "uk", "Основний розмір" }, { "en", "Main Size" }, { "de", "Hauptgröße" }, { "pl", "Rozmiar główny" }, { "ru", "Основной размер" } } },
            { "size_optional", new Dictionary<string, string>{ { "uk", "Додатковий" }, { "en", "Optional" }, { "de", "Optional" }, { "pl", "Opcjonalny" }, { "ru", "Дополнительный" } } },

            // Paywall & locked view strings
            { "demo_banner_title", new Dictionary<string, string>{ { "uk", "Тестовий режим Fitment API" }, { "en", "Fitment API Test Mode" }, { "de", "Fitment API Testmodus" }, { "pl", "Tryb testowy Fitment API" }, { "ru", "Тестовый режим Fitment API" } } },
            { "demo_banner_desc", new Dictionary<string, string>{ { "uk", "Діє ліміт запитів на добу. Для комерційного використання та зняття обмежень придбайте API-ключ." }, { "en", "Daily request limit applies. Purchase an API key for commercial use and unlimited access." }, { "de", "Tägliches Anfragelimit gilt. Erwerben Sie einen API-Schlüssel für uneingeschränkten Zugriff." }, { "pl", "Obowiązuje dzienny limit zapytań. Kup klucz API, aby zdjąć ograniczenia." }, { "ru", "Действует лимит запросов в сутки. Для коммерческого использования приобретите API-ключ." } } },
            { "btn_buy_api_key", new Dictionary<string, string>{ { "uk", "Купити ключ API" }, { "en", "Get API Key" }, { "de", "API-Schlüssel kaufen" }, { "pl", "Kup klucz API" }, { "ru", "Купить ключ API" } } },
            { "lock_limit_title", new Dictionary<string, string>{ { "uk", "Ліміт тестових запитів вичерпано" }, { "en", "Test Request Limit Exceeded" }, { "de", "Test-Anfragelimit erschöpft" }, { "pl", "Wyczerpano limit zapytań testowych" }, { "ru", "Лимит тестовых запросов исчерпан" } } },
            { "lock_limit_desc", new Dictionary<string, string>{ { "uk", "Ви використали всі доступні тестові запити. Щоб продовжити підбір параметрів шин, дисків, склоочисників та акумуляторів без обмежень, перейдіть на сайт та оформіть підписку." }, { "en", "You have used all available test requests. To continue using tire, wheel, wiper and battery fitment without limits, please purchase an API subscription." }, { "de", "Sie haben alle verfügbaren Testanfragen verbraucht. Bitte erwerben Sie ein API-Abonnement, um fortzufahren." }, { "pl", "Wykorzystano wszystkie dostępne zapytania testowe. Aby kontynuować bez limitów, zamów subskrypcję API." }, { "ru", "Вы использовали все доступные тестовые запросы. Чтобы продолжить подбор параметров без ограничений, перейдите на сайт и оформите подписку." } } },
            { "btn_open_settings", new Dictionary<string, string>{ { "uk", "Ввести ключ у налаштуваннях" }, { "en", "Enter Key in Settings" }, { "de", "Schlüssel in Einstellungen eingeben" }, { "pl", "Wprowadź klucz w ustawieniach" }, { "ru", "Ввести ключ в настройках" } } },
            { "hint_zoom_image", new Dictionary<string, string>{ { "uk", "🔍 Натисніть для збільшення" }, { "en", "🔍 Click to zoom" }, { "de", "🔍 Klicken zum Vergrößern" }, { "pl", "🔍 Kliknij, aby powiększyć" }, { "ru", "🔍 Нажмите для увеличения" } } },
            { "axle_front", new Dictionary<string, string>{ { "uk", "Передня вісь" }, { "en", "Front axle" }, { "de", "Vorderachse" }, { "pl", "Oś przednia" }, { "ru", "Передняя ось" } } },
            { "axle_rear", new Dictionary<string, string>{ { "uk", "Задня вісь" }, { "en", "Rear axle" }, { "de", "Hinterachse" }, { "pl", "Oś tylna" }, { "ru", "Задняя ось" } } },
            { "axle_universal", new Dictionary<string, string>{ { "uk", "Універсальна (перед/зад)" }, { "en", "Universal (front/rear)" }, { "de", "Universal (vorne/hinten)" }, { "pl", "Uniwersalna (przód/tył)" }, { "ru", "Универсальная (перед/зад)" } } },

            { "card_moto_front_tires", new Dictionary<string, string>{ { "uk", "🏍\uFE0F Передня шина (Front)" }, { "en", "🏍\uFE0F Front Tire" }, { "de", "🏍\uFE0F Vorderreifen" }, { "pl", "🏍\uFE0F Opona przednia" }, { "ru", "🏍\uFE0F Передняя шина (Front)" } } },
            { "card_moto_rear_tires", new Dictionary<string, string>{ { "uk", "🏍\uFE0F Задня шина (Rear)" }, { "en", "🏍\uFE0F Rear Tire" }, { "de", "🏍\uFE0F Hinterreifen" }, { "pl", "🏍\uFE0F Opona tylna" }, { "ru", "🏍\uFE0F Задняя шина (Rear)" } } },
            { "moto_size_metric", new Dictionary<string, string>{ { "uk", "Метрична" }, { "en", "Metric" }, { "de", "Metrisch" }, { "pl", "Metryczna" }, { "ru", "Метрическая" } } },
            { "moto_size_inch", new Dictionary<string, string>{ { "uk", "Дюймова" }, { "en", "Inch" }, { "de", "Zoll" }, { "pl", "Calowa" }, { "ru", "Дюймовая" } } },
            { "moto_size_alpha", new Dictionary<string, string>{ { "uk", "Альфа" }, { "en", "Alpha" }, { "de", "Alpha" }, { "pl", "Alfa" }, { "ru", "Альфа" } } },
            { "moto_size_flotation", new Dictionary<string, string>{ { "uk", "Флотаційна" }, { "en", "Flotation" }, { "de", "Flotation" }, { "pl", "Flotacyjna" }, { "ru", "Флотационная" } } },
            { "moto_size_other", new Dictionary<string, string>{ { "uk", "Інша" }, { "en", "Other" }, { "de", "Sonstige" }, { "pl", "Inna" }, { "ru", "Другая" } } }
        };

        /// <summary>
        /// Resolves a key to display text for CurrentLanguage, applying string.Format when
        /// arguments are passed. It tries the exact language first, then Ukrainian, then returns
        /// the key itself, so an unknown key appears on screen as its identifier instead of
        /// throwing. With CurrentLanguage "en", Translate("msg_conn_success", 142) returns "✓
        /// Success! Connected in 142 ms" and Translate("no_such_key") returns "no_such_key". A null
        /// key is not handled, and TryGetValue throws ArgumentNullException for it.
        /// </summary>
        public static string Translate(string key, params object[] args)
        {
            // Fetches the inner language map for the key. A miss skips both branches and drops to
            // returning the key.
            if (Strings.TryGetValue(key, out var langs))
            {
                // CurrentLanguage is read at call time, so changing it affects the very next call
                // with no cache to clear. If CurrentLanguage is null, this TryGetValue throws
                // ArgumentNullException before any fallback is tried.
                if (langs.TryGetValue(CurrentLanguage, out var translated))
                {
                    // Formatting happens only when at least one argument is given. Called without
                    // arguments, a text containing {0} comes back with the placeholder unchanged.
                    // With arguments, string.Format throws FormatException if the text refers to
                    // an index beyond them or holds unpaired braces, and it ignores surplus
                    // arguments. An explicit null array lands in the unformatted branch.
                    return args != null && args.Length > 0 ? string.Format(translated, args) : translated;
                }
                else if (langs.TryGetValue("uk", out var fallback))
                {
                    // Ukrainian fallback, formatted the same way. Each entry in Strings lists all
                    // five codes, so this branch is taken when CurrentLanguage holds a value
                    // outside them, such as "UK", "ua" or "fr".
                    return args != null && args.Length > 0 ? string.Format(fallback, args) : fallback;
                }
            }
            // Reached for a key absent from Strings, or for an entry lacking both the current
            // language and uk. The key comes back unformatted, so any arguments are dropped.
            return key;
        }
    }
}
