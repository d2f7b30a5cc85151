namespace EETCli.Messages
{
    using iAnywhere.Data.SQLAnywhere;

    /// <summary>
    /// A part of the answer that is stored as its own row for the request.
    /// </summary>
    interface IEetMessage
    {
        void WriteToDatabase(SAConnection connection);
    }
}
