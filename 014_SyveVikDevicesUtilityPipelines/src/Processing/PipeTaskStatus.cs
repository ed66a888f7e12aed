namespace SyveVik.Devices.Utility.Pipelines.Processing
{
    //Suspended is not supported currently.    
    public enum PipeTaskStatus
    {
        /// <summary>
        /// Idle comes first. Cancelled, Faulted and Completed describe how a task ended.
        /// </summary>
        Idle,
        Running,
        Cancelled, 
        Faulted,
        Completed
    }
}
