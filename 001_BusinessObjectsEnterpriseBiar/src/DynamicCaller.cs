/*
 * Every method only logs a not-implemented-in-.NET warning through BiarEngine.writeWarn and does
 * no work; callers get false, null or nothing back.
 */
using System;
using System.Collections;
using BusinessObjects.Enterprise.Lib.Collections;
using CrystalDecisions.Enterprise;

namespace BusinessObjects.Enterprise.Biar {
  public class DynamicCaller {

    Hashtable paramCallMap = new Hashtable();
    
    public DynamicCaller() {  

	}
    
    /// <summary>
    /// Returns false for any input and never touches baseObject or value.
    /// </summary>
    internal bool Call(Object baseObject, string methodName, object value){
        BiarEngine.writeWarn("DynamicCaller.Call, Not implemented in .NET",null);
        return false;
    }

    internal bool AddParameter(Object baseObject, String methodName, int nParameter, Object value){
        BiarEngine.writeWarn("DynamicCaller.AddParameter, Not implemented in .NET",null);
        return false;
    }

    internal void CallMethodsWithParameters(){
        BiarEngine.writeWarn("DynamicCaller.Call, Not implemented in .NET",null);
        return;
    }


    /// <summary>
    /// Always null, whatever the object, getter name or index.
    /// </summary>
    internal object GetChildObject(object baseObject, string getMethodName, int nthItemForCollection){
        BiarEngine.writeWarn("DynamicCaller.GetChildObject, Not implemented in .NET",null);
        return null;
    }
  }
}
