namespace BackendLibrary.Backend.TasksFolder
{
    /// <summary>
    /// Задача внешней регистрации: при ее сбое пользователь остается на экранах регистрации.
    /// </summary>
    public interface IExternalRegistrationTask
    {
    }
}
