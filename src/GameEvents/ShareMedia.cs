/*
 * Bundles a Success flag with Method, ContentName, ContentType and ContentId strings, and each of
 * those strings is null until set.
 */
using UnityEngine;

namespace GameEvents {
	public class ShareMedia {

        public bool Success;      
        public string Method;       
        public string ContentName;  
        public string ContentType;  
        public string ContentId; 
                   
                   
        #region Properties
        #endregion
    }
}
