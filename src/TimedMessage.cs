using System;

public class TimedMessage {

    public string Id { get; set; }
    public string Message { get; set; }
    /// <summary>
    /// IsValid compares these with DateTime.Now, with the end exclusive.
    /// </summary>
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
}
