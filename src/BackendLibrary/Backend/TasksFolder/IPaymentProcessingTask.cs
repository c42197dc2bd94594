namespace BackendLibrary.Backend.TasksFolder
{
    /// <summary>
    /// Задача оплаты: ее сбой - ошибка оплаты.
    /// </summary>
    public interface IPaymentProcessingTask
    {
    }
}
