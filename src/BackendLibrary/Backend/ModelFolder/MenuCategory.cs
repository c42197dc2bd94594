/*
 * A menu category section. FindCategoryById searches the current engine menu's Categories under
 * Model.Lock and returns the match or null; it throws NullReferenceException when the model has no
 * menu.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class MenuCategory : AbstractSection
    {
        public MenuCategory(int id, int priority, string text, string description, long version, LPImage headerImage)
            : base(id, priority, text, description, version, headerImage)
        {
        }

        public static MenuCategory FindCategoryById(int id)
        {
            lock (Model.Lock)
            {
                return Engine.Instance.Model.Menu.Categories.FirstOrDefault(category => category.Id == id);
            }
        }
    }
}
