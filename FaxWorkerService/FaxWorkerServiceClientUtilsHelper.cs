/*
 * Adds account operations to the same static client class: sign-out, quota lookup, web portal
 * login URL and account deletion. Each method sends one unary request through the shared client
 * created by the class's static constructor, logs progress, and on RpcException logs and rethrows
 * so that the caller handles the failure.
 */
using FaxGrpc;
using Grpc.Core;
using System;
using System.Threading.Tasks;

namespace FaxWorkerService
{
    public partial class FaxWorkerServiceClientUtils : FaxGrpcService.FaxGrpcServiceClient
    {
        /// <summary>
        /// Sends the account type and login id in one async call and returns the server's response.
        /// The error log line reuses the SigninAsync label.
        /// </summary>
        public static async Task<GrpcEFaxWebResponse> SignoutAsync(string AccountType, string LoginID)
        {
            FaxService.Log.Info($"SignoutAsync AccountType : {AccountType}  LoginID: {LoginID}");
            try
            {
                FaxService.Log.Info($"SignoutAsync run1");

                GrpcUserLogoutData grpcUserLogoutData = new GrpcUserLogoutData()
                {
                    AccountType = AccountType,
                    LoginID = LoginID
                };

                return await client.SignoutAsync(grpcUserLogoutData);
            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"SigninAsync error:{ex.Message}");
                throw;
            }
        }
        /// <summary>
        /// Blocking call whose reply replaces the empty response built above. On failure nothing is
        /// returned, because the exception is rethrown.
        /// </summary>
        public static async Task<GrpcEFaxWebResponse> GetUserQuota()
        {
            GrpcEFaxWebResponse grpcStatusResponse = new GrpcEFaxWebResponse();

            try
            {
                FaxService.Log.Info($"ServiceClient GetUserQuota");
                grpcStatusResponse = client.GetUserQuota(new GrpcEmpty());
                FaxService.Log.Info($"ServiceClient GetUserQuota 1");

            }
            catch (RpcException ex)
            {
               
                FaxService.Log.Error($"GetUserQuota error:{ex.Message}");

                throw;
            }

            return grpcStatusResponse;
        }

        /// <summary>
        /// The view text goes in the request's View field, and the server's response is returned
        /// unchanged.
        /// </summary>
        public static async Task<GrpcEFaxWebResponse> GetWebPortalLoginUrl(string view)
        {
            GrpcEFaxWebResponse grpcStatusResponse = new GrpcEFaxWebResponse();

            try
            {
                FaxService.Log.Info($"GetWebPortalLoginUrl");
                grpcStatusResponse = client.GetWebPortalLoginUrl(new GrpcWebPortalLoginUrlParameter() { View = view });
                FaxService.Log.Info($"GetWebPortalLoginUrl  1");

            }
            catch (RpcException ex)
            {
                FaxService.Log.Error($"GetWebPortalLoginUrl error:{ex.Message}");

                throw;
            }

            return grpcStatusResponse;
        }

        /// <summary>
        /// Sends an empty request and returns the server's response. An RpcException is logged and
        /// rethrown.
        /// </summary>
        public static async Task<GrpcEFaxWebResponse>  DeleteAccount()
        {
            GrpcEFaxWebResponse grpcStatusResponse = new GrpcEFaxWebResponse();

            try
            {
                FaxService.Log.Info($"DeleteAccount");
                grpcStatusResponse = client.DeleteAccount(new GrpcEmpty());
                FaxService.Log.Info($"DeleteAccount  1");

            }
            catch (RpcException ex)
            {   
                FaxService.Log.Error($"DeleteAccount error:{ex.Message}");

                throw;
            }

            return grpcStatusResponse;
        }
    }
}
