using System;

namespace VelriTo
{
    /// <summary>
    /// Editor markers: the inspector draws a button for the method or field, or lays fields out as
    /// a data sheet. They hold only what they are given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field)]
    public class InspectorButton : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class InspectorDataCell : Attribute
    {
        public int column;
        public bool editable;

        public InspectorDataCell(int column, bool editable)
        {
            this.column = column;
            this.editable = editable;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class InspectorDataSheet : Attribute
    {
        public Type type;

        public InspectorDataSheet(Type type)
        {
            this.type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DrawnNonSerialized : Attribute
    {
    }

    /// <summary>
    /// Called by the editor each time it draws the component's inspector.
    /// </summary>
    public interface IOnInspectorGUI
    {
        void OnInspectorGUI();
    }
}
