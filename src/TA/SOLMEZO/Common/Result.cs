/*
 * Carries a success flag and a message across the service boundary; Result<T> adds a returned
 * value.
 */
using System.Runtime.Serialization;

namespace TA.SOLMEZO.Common
{
    [DataContract]
    public class Result
    {
        [DataMember]
        public bool IsSuccess { get; set; }

        [DataMember]
        public string ResultMessage { get; set; }
    }

    [DataContract]
    public class Result<T> : Result
    {
        [DataMember]
        public T Value { get; set; }
    }
}
