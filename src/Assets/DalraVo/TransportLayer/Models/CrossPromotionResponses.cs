using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    // What the cross promotion server answers. Answers with code 200 come as Data, whose field holds the encrypted JSON.

    [Serializable]
    public class Data
    {
        public string data;
    }

    /// <summary>
    /// Any decrypted answer; status is "FILL" when a campaign was filled.
    /// </summary>
    [Serializable]
    public class CrossPromotionResponse
    {
        public string status;
    }

    [Serializable]
    public class CrossPromotionFillResponse : CrossPromotionResponse
    {
        public string req_id;
        public CrossPromotionFillCampaign campaign;
        public CrossPromotionFillStrategy strategy;
        public CrossPromotionFillProject project;
    }

    [Serializable]
    public class CrossPromotionFillCampaign
    {
        public string id;
        public string version;
        public string image_url;
    }

    [Serializable]
    public class CrossPromotionFillStrategy
    {
        public string id;
        public string version;
    }

    /// <summary>
    /// The promoted game.
    /// </summary>
    [Serializable]
    public class CrossPromotionFillProject
    {
        public string store_url;
    }

    /// <summary>
    /// Answer of a refused request (code 400 and above), not encrypted.
    /// </summary>
    [Serializable]
    public class CrossPromotionErrorResponse
    {
        public int status;
        public string message;
    }

    /// <summary>
    /// A filled campaign with its loaded picture; showed once the picture was handed to the game.
    /// </summary>
    public class CrossPromotionResult
    {
        public CrossPromotionFillResponse response;
        public Texture2D texture;
        public bool showed;

        public CrossPromotionResult(CrossPromotionFillResponse response, Texture2D texture, bool showed)
        {
            this.response = response;
            this.texture = texture;
            this.showed = showed;
        }
    }
}
