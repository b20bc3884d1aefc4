/*
 * Callback contract with one operation that passes a client's latest information.
 */
using System.ServiceModel;
using TA.SOLMEZO.CMS.BL.DataContract;

namespace TA.SOLMEZO.CmsService
{
    public interface ICMSCallBack
    {

        [OperationContract]
        void SaveLastClientinfo(ClientInfo client);
    }

   
}
