namespace ELLARIO.Domain.ViewModels
{
    /// <summary>
    /// 操作结果：Status 200 为成功，否则 Message 为提示
    /// </summary>
    public class ReturnResult
    {
        public int Status { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// 带数据的操作结果
    /// </summary>
    public class ReturnResult<T> : ReturnResult
    {
        public T Data { get; set; }
    }
}
