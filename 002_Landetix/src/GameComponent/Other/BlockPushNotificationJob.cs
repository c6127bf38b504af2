/*
 * Wraps SakashoPushNotification.BlockPushNotifications in a ResultfulJob. The constructor gives
 * the job a nested AsyncFunction, whose CallFunction starts the SDK request and returns a new
 * result object. The SDK's success or error callback later finalizes the function's AsyncResult.
 */
using UnityEngine;
using TeldaRel;
using TeldaRel.Sakasho;

namespace Landetix.GameComponent.Other
{
    public class BlockPushNotificationJob : ResultfulJob<SakashoAsyncResult>
    {
        public BlockPushNotificationJob(string name = "BlockPushNotificationJob"):base()
        {
            base.Initialized(new BlockPushNotificationFunction(), name);
        }

        class BlockPushNotificationFunction : TeldaRel.AsyncFunction<SakashoAsyncResult>
        {
            public BlockPushNotificationFunction() : base()
            {
            }

            protected override SakashoAsyncResult CallFunction()
            {
                Debug.Log ("~~~~~~~~~~~~~ BlockPushNotificationJob[CallFunction]");

                SakashoPushNotification.BlockPushNotifications(new SakashoSystemCallback.OnSuccess(SuccessCallback),
                                                               new SakashoSystemCallback.OnError(ErrorCallback));

                // The request may still be running here; its outcome is recorded only when one of
                // the callbacks below fires.
                return new SakashoAsyncResult ();
            }

            private void SuccessCallback(string jsonString)
            {
                Debug.Log ("~~~~~~~~~~~~~ BlockPushNotificationJob[SuccessCallback]:" + jsonString + "~~~~~~~~~~~~~~~~~~");
                // Success is recorded with the response JSON, status 200 and an empty error code;
                // the error callback instead keeps the SDK's detail JSON, response code and error
                // code.
                AsyncResult.Finalized (true, jsonString, 200, string.Empty);
            }

            void ErrorCallback(SakashoError error)
            {
                Debug.Log ("~~~~~~~~~~~~~ BlockPushNotificationJob[ErrorCallback]:" + error.ErrorDetailJSON + "~~~~~~~~~~~~~~~~~~");
                AsyncResult.Finalized (false, error.ErrorDetailJSON, error.ResponseCode, error.ErrorCode);
            }
        }
    }
}
