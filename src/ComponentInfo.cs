/*
 * Holds one component's name, style description, text, optional item list and numeric ID, and can
 * copy itself.
 */
using System;
using System.Collections.Generic;

namespace QuaviRio
{
    public class ComponentInfo : ICloneable
    {
        public string Name;
        public ComponentType ComponentType;
        public string Text;
        public List<string> Items;
        public int ID;

        public ComponentInfo () { }
        public ComponentInfo(string name, ComponentType componentType, string text, List<string> items = null )
        {
            this.Name = name;
            this.ComponentType = componentType;
            this.Text = text;
            this.Items = items;
        }

        /// <summary>
        /// MemberwiseClone copies references only, so a clone shares its ComponentType and Items
        /// list with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
