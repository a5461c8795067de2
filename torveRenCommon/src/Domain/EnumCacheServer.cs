/*
 * Names three cache servers, numbered 0 to 2 in declaration order.
 */
using Amazon.Auth.AccessControlPolicy;
using MongoDB.Bson; 

namespace _torveRen.Common.Domain
{
    public enum EnumCacheServer
    {
        AWS_TASKS,
        AWS_GATEWAY,
        AWS_EVENTS,
    }
}
