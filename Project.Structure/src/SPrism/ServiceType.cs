namespace Project.Structure.SPrism
{
    /// <summary>
    /// Keys for ServiceLocator.GetInstance(ServiceType); no caller names a key yet.
    /// </summary>
    public enum ServiceType
    {
    }
}
