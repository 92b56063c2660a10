using System;
using System.Collections.Generic;
using System.Globalization;

namespace PRIRORA.RalneRen.AppInit;

/// <summary>
/// Named values that the program gives its initialisation steps ("Interpreter.AddExit" → true).
/// </summary>
public class InitParameters
{
    public void SetParameter(string name, object value)
    {
        m_parameters[name] = value;
    }

    /// <summary>
    /// False when the parameter is absent or can't be read as a T (the text "true" reads as a
    /// bool, "42" as a long).
    /// </summary>
    public bool TryGetParameter<T>(string name, out T value)
    {
        value = default;
        if (!m_parameters.TryGetValue(name, out var stored) || stored == null)
        {
            return false;
        }

        try
        {
            value = (T)Convert.ChangeType(stored, typeof(T), CultureInfo.InvariantCulture);
            return true;
        }
        catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
        {
            return false;
        }
    }

    private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
}
