/*
 * Operation result with a success flag and a message; the generic form adds a payload.
 */
namespace RalroVan.Common.Dto
{
    public class ResultDto
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }

    public class ResultDto<T> : ResultDto
    {
        public T Data { get; set; }
    }
}
