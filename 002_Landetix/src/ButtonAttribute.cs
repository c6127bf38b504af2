/*
 * Field attribute that stores a method name, a display name and a set of argument objects. It can
 * be stacked several times on one field and is inherited.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
public sealed class ButtonAttribute : PropertyAttribute
{
    public ButtonAttribute(string function, string name, params object[] parameters)
    {
        this.Function = function;
        this.Name = name;
        this.Parameters = parameters;
    }

    public string Function { get; private set; }
    public string Name { get; private set; }
    public object[] Parameters { get; private set; }
}
