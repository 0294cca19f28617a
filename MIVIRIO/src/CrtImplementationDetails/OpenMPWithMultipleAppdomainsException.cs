/*
 * Exception type with no extra data; the protected constructor lets serialization rebuild
 * instances from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
  [Serializable]
  class OpenMPWithMultipleAppdomainsException: Exception
  {
    protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context): base(info, context)
    {
    }
    public OpenMPWithMultipleAppdomainsException(): base()
    {
    }
  }
}
