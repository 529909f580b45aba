using System;

namespace ZalriLia.Lib.Models.MasterData
{
    /// <summary>
    /// RESTful Backend response object
    /// </summary>
    [Serializable]
    public class ResponseObj
    {
        /// <summary>
        /// Default construtor
        /// </summary>
        public ResponseObj(EnumErrorCode code)
        {
            ResponseCode = code;
            // Only Ok and Found count as success; the Success setter then rewrites ResponseCode to
            // Ok, so a Found code is lost.
            if (code == EnumErrorCode.Ok || code == EnumErrorCode.Found)
                Success = true;

        }
        /// <summary>
        /// Default constructor 2
        /// </summary>
        public ResponseObj()
        {
            // Success stays false and the code is Unknow until set otherwise.
            ResponseCode = EnumErrorCode.Unknow;
        }

        bool _Success;

        /// <summary>
        /// Response content
        /// </summary>
        public object Detail { get; set; }
        /// <summary>
        /// Success Indicator
        /// </summary>
        public bool Success
        {
            get
            {
                return _Success;
            }

            set
            {
                _Success = value;
                // Setting true forces ResponseCode to Ok; setting false leaves the current code
                // unchanged.
                if (_Success)
                    ResponseCode = EnumErrorCode.Ok;
            }
        }


        /// <summary>
        /// WS Message
        /// </summary>
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Response Code
        /// </summary>
        public EnumErrorCode ResponseCode { get; set; }
    }
}
