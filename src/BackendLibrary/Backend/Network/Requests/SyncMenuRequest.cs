/*
 * Builds the sync-menu request from the menu held by LpBackend. It writes the menu version, then
 * an id and version element for each menu item and each category, both produced by WriteVersion.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Версия меню и пункты и категории (id, version), которые есть у клиента: сервер отвечает изменениями относительно них.
    /// </summary>
    public class SyncMenuRequest : Request
    {
        public SyncMenuRequest()
            : base("sync-menu")
        {
        }

        public override void Generate()
        {
            Menu menu = LpBackend.Instance.Menu;
            StartRequest();
            // Before any menu exists, version 0 is sent along with empty menu-items and categories
            // lists, so the request shape stays the same.
            Writer.WriteAttribute("menu-version", menu == null ? 0 : menu.Version);
            // The fresh empty lists only keep WriteItems from enumerating null. Nothing is stored.
            Writer.WriteItems("menu-items", menu == null ? new List<MenuCard>() : menu.MenuItems, item => WriteVersion("menu-item", item.Id, item.Version));
            Writer.WriteItems("categories", menu == null ? new List<MenuCategory>() : menu.Categories,
                category => WriteVersion("category", category.Id, category.Version));
            EndRequest();
        }

        /// <summary>
        /// Writes one self-closing element with the given name and its id and version attributes,
        /// for example &lt;menu-item id="5" version="12"/&gt;.
        /// </summary>
        private void WriteVersion(string name, int id, long version)
        {
            Writer.WriteStartElement(name);
            Writer.WriteAttribute("id", id);
            Writer.WriteAttribute("version", version);
            Writer.WriteEndElement();
        }
    }
}
