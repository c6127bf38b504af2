using System.Collections.Generic;

namespace TeldaRel.HadoopLog
{
    /// <summary>
    /// One analytics record: its fields, sent to the server under its label.
    /// </summary>
    public interface IHadoopLog
    {
        /// <summary> The label the server files the record under. </summary>
        string SakashoLogLabel { get; }

        /// <summary> The record's fields by name. </summary>
        Dictionary<string, object> LogEntry { get; }
    }
}
