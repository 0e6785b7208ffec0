/*
 * Data shapes for cross promotion traffic: a request carries an action name, a shared meta block
 * and the placement, and a click carries the same meta plus the request id, strategy and campaign
 * of a filled answer. The types are [Serializable] with public fields, so a field-based serializer
 * writes these snake_case names as the payload keys, and renaming a field changes the key. The
 * meta can be built once and refreshed through SetValues before each send, while strategy and
 * campaign can be refilled through SetData.
 */
using System;

namespace DalraVo.TransportLayer
{
    // What the cross promotion client sends (encrypted) to the cross promotion server.

    /// <summary>
    /// Device and app information sent with every cross promotion action.
    /// </summary>
    [Serializable]
    public class CrossPromotionActionMeta
    {
        /// <summary>
        /// Everything up to build describes the device and app and is set only by the constructor.
        /// </summary>
        public string device_id;
        public string platform;
        public string advertising_id;
        public string bundle_id;
        /// <summary>
        /// session and time are the fields that change between sends, together with
        /// connection_type.
        /// </summary>
        public int session;
        public string sdk_version;
        public string os_version;
        public string device_model;
        public string connection_type;
        public string app_version;
        public int build;
        public string unity_version;
        public long time;

        public CrossPromotionActionMeta(string device_id, string platform, string advertising_id, string bundle_id, int session, string sdk_version,
            string os_version, string device_model, string connection_type, string app_version, int build, string unity_version, long time)
        {
            this.device_id = device_id;
            this.platform = platform;
            this.advertising_id = advertising_id;
            this.bundle_id = bundle_id;
            this.session = session;
            this.sdk_version = sdk_version;
            this.os_version = os_version;
            this.device_model = device_model;
            this.connection_type = connection_type;
            this.app_version = app_version;
            this.build = build;
            this.unity_version = unity_version;
            this.time = time;
        }

        /// <summary>
        /// Refreshes only the three per-send fields; device, app and build fields keep their
        /// constructor values.
        /// </summary>
        public void SetValues(int session, string connection_type, long time)
        {
            this.session = session;
            this.connection_type = connection_type;
            this.time = time;
        }
    }

    /// <summary>
    /// Asks the server for a campaign to show at a placement.
    /// </summary>
    [Serializable]
    public class CrossPromotionRequestAction
    {
        /// <summary>
        /// Both action types put the action name first, but only the request's data is a placement.
        /// </summary>
        public string action;
        public CrossPromotionActionMeta meta;
        public CrossPromotionActionPlacement data;

        public CrossPromotionRequestAction(string action, CrossPromotionActionMeta meta, CrossPromotionActionPlacement data)
        {
            this.action = action;
            this.meta = meta;
            this.data = data;
        }
    }

    [Serializable]
    public class CrossPromotionActionPlacement
    {
        /// <summary>
        /// The placement the server is asked to fill.
        /// </summary>
        public string placement;

        public CrossPromotionActionPlacement(string placement)
        {
            this.placement = placement;
        }
    }

    /// <summary>
    /// Reports a click on the campaign that the server filled.
    /// </summary>
    [Serializable]
    public class CrossPromotionClickAction
    {
        public string action;
        public CrossPromotionActionMeta meta;
        public CrossPromotionActionData data;

        public CrossPromotionClickAction(string action, CrossPromotionActionMeta meta, CrossPromotionActionData data)
        {
            this.action = action;
            this.meta = meta;
            this.data = data;
        }
    }

    [Serializable]
    public class CrossPromotionActionData
    {
        /// <summary>
        /// The request id of the filled answer that the click refers back to.
        /// </summary>
        public string req_id;
        public CrossPromotionActionStrategy strategy;
        public CrossPromotionActionCampaign campaign;

        public CrossPromotionActionData(string req_id, CrossPromotionActionStrategy strategy, CrossPromotionActionCampaign campaign)
        {
            this.req_id = req_id;
            this.strategy = strategy;
            this.campaign = campaign;
        }
    }

    [Serializable]
    public class CrossPromotionActionStrategy
    {
        public string id;
        public string version;

        public CrossPromotionActionStrategy(string id, string version)
        {
            // Delegates to SetData, so an existing instance can later be refilled with a new id
            // and version without being rebuilt.
            SetData(id, version);
        }

        public void SetData(string id, string version)
        {
            this.id = id;
            this.version = version;
        }
    }

    [Serializable]
    public class CrossPromotionActionCampaign
    {
        public string id;
        public string version;

        public CrossPromotionActionCampaign(string id, string version)
        {
            // Same pattern as the strategy: construction and refilling share SetData.
            SetData(id, version);
        }

        public void SetData(string id, string version)
        {
            this.id = id;
            this.version = version;
        }
    }
}
