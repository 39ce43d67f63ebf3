/*
 * An undoable command that writes one stored value into a named property of an object through
 * reflection and then selects that object.
 */
using System;
using System.Reflection;

namespace Common.Framework.CommandStack
{
    public sealed class CommandPropertyChanged : UndoCommandBase
    {
        object mObject;
        PropertyInfo mPropertyInfo;
        object mValue;

        public CommandPropertyChanged(object obj, string Property, object value, string description)
            : base(description)
        {
            mObject = obj;
            // Walks from the runtime type up through its bases, one declared level at a time,
            // until a writable match is found, so a getter-only override yields to a base setter.
            for (Type t = obj.GetType(); t != null && (mPropertyInfo == null || !mPropertyInfo.CanWrite); t = t.BaseType)
            {
                PropertyInfo prop = t.GetProperty(Property, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (prop != null)
                    mPropertyInfo = prop;
            }
            mValue = value;
        }

        public override void Execute(bool bLastExecute)
        {
            mPropertyInfo.SetValue(mObject, mValue, null);
            base.Execute(bLastExecute);
            Select(bLastExecute, mObject);
        }
    }
}
