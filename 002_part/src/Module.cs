/*
 * Exposes flat static entry points through which a native caller drives one SellazaAct7FW object.
 * Open lazily allocates an 8-byte native block, lf, and stores a GCHandle to a new framework
 * object at byte offset 4. Every record, field, user and group entry point first checks lf and the
 * handle's target, reads NUL-terminated UTF-16 (or optionally UTF-8) input pointers as strings,
 * forwards to the framework and returns a one-byte Boolean. Results go back through raw output
 * pointers or through the truncating copy in SystemString_To_TCharArray. Shared statics carry the
 * last error text and exception type (written by SellazaErrorLogWrite, read by GetLastACTError),
 * the error log path (set by SetErrorLogPath) and the UTF-8 flag (set by EnableUTF). Until Open
 * has run, lf is null and those entry points return false.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32;

/*
	SellazaAct7A.DLL
	============

	This is a C helper extension to SellazaAct7 . This DLL was written
	to ease the communication with the framework when calling the
	act framework from 8.x type application (like powerbuilder 6).

	It contains hard coded function definitions to talk to the .NET ACT framework.

*/
internal unsafe partial class Module
{
    
    /*
    	Function : DllMain

    	Purpose  : attach/detach to process.

    */
    static unsafe public System.Int32 DllMain(void* hModule, UInt32 ul_reason_for_call, void* lpReserved)
    {	
	    // Returns 1 for every attach and detach reason, and never looks at hModule or lpReserved.
	    return 1;
    }

	/// <summary>
	/// Passes straight to __crt_dll_initialize and keeps no state of its own in this class.
	/// </summary>
	static public void DllEnsureInit()
	{
		__crt_dll_initialize();
	}

	/// <summary>
	/// Counterpart of DllEnsureInit that passes straight to __crt_dll_terminate.
	/// </summary>
	static public void DllForceTerm()
	{
		__crt_dll_terminate();
	}

    /*
    	Function : Sort ()

    	Purpose  : Calls the framework sort object method,
    			   returns framework errorcode.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean Sort(System.SByte cType, System.UInt16* szField, [MarshalAs(UnmanagedType.U1)] System.Boolean bAscending)
    {	
        // As in every wrapper below, the result starts as false and only the framework call can
        // change it, so a caller that never ran Open gets false back.
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    // lf stays null until the first Open, so this test is what makes any call made before Open
	    // return false.
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        // The framework handle sits as a 32-bit integer at byte offset 4 of the native block.
	        // It is widened to IntPtr, then converted to a GCHandle to reach the managed object.
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // szField is read as UTF-16 up to its NUL terminator, and the framework's Boolean
		        // is passed back unchanged.
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).Sort(cType, new System.String((System.Char*)szField), bAscending);
	        }
        }
        return bResult;
    }
    

    /*
    	Function : SortTypes ()

    	Purpose  : Calls the framework sort object method,
    			   returns framework errorcode.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SortTypes(System.SByte cType, System.UInt16* szTypes, System.UInt16* szField, [MarshalAs(UnmanagedType.U1)] System.Boolean bAscending)
    {	
        // Uses the same handle lookup as Sort and differs only in passing the extra szTypes
        // string, which selects the framework's Sort overload that takes two strings.
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // Both pointers are read as UTF-16 text, types first and then field, which matches
		        // the overload's argument order.
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).Sort(cType, new System.String((System.Char*)szTypes), new System.String((System.Char*)szField), bAscending);
	        }
        }
        return bResult;
    }
    

    /*
    	Function : SortByParent ()

    	Purpose  : Calls the framework sort object method,
    			   returns framework errorcode.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SortByParent(System.SByte cType, System.SByte cParentType, System.UInt16* szData, System.UInt16* szField, [MarshalAs(UnmanagedType.U1)] System.Boolean bAscending)
    {	
        // Adds a second type code and a data string. All five arguments reach the five-argument
        // Sort overload as given, with no mapping of either type code.
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).Sort(cType, cParentType, new System.String((System.Char*)szData), new System.String((System.Char*)szField), bAscending);
	        }
        }
        return bResult;
    }
    

    /*
    	Function : IsOpen()

    	Purpose  : This calls the framework IsOpen() and returns true
    			   if the act database is open.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean IsOpen()
    {	
        // A false result covers both a missing framework and a closed database, so false alone
        // does not tell the caller whether Open was ever called.
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).IsOpen();
	        }
        }
        return bResult;
    }
    



    /*
    	Function : MoveFirst()

    	Purpose  : This calls the framework MoveFirst and returns true
    			   if there are records.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean MoveFirst(System.SByte cType)
    {	
        // cType passes through unchanged; ToHelperDllType is not applied on this path or on any
        // other Move call.
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).MoveFirst(cType);
	        }
        }
        return bResult;
    }



    /*
    	Function : MoveNext()

    	Purpose  : This calls the framework MoveNext and returns true
    			   if there are records.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean MoveNext(System.SByte cType)
    {	
        // The cursor being advanced lives in the framework, per cType. This wrapper keeps no
        // position of its own, so repeated calls rely entirely on framework state.
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).MoveNext(cType);
	        }
        }
        return bResult;
    }





    /*
    	Function : MoveToRecord()

    	Purpose  : This calls the framework MoveToRecord and returns true
    			   if there are records.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean MoveToRecord(System.SByte cType, System.UInt16* szId)
    {	
        // szId is read as UTF-16 up to its NUL terminator and handed to the framework as the
        // record to move to.
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).MoveToRecord(cType, new System.String((System.Char*)szId));
	        }
        }
        return bResult;
    }




    /*
    	Function : MoveToPos()

    	Purpose  : This calls the framework MoveToPos and returns true
    			   if there are records.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean MoveToPos(System.SByte cType, System.Int32 iPos)
    {	
        // iPos is forwarded without any range check, so the handling of negative or too-large
        // positions is left to the framework.
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).MoveToPos(cType, iPos);
	        }
        }
        return bResult;
    }





    /*
    	Function : GetFieldAsString()

    	Purpose  : Calls Framework for value in string format, converts
    			   to a processible string and returns it.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetFieldAsString(System.SByte cType, System.UInt16* szName, System.UInt16* szRes, System.Int32 iResLen)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    // The first character is cleared before anything else, so the caller's buffer holds an
	    // empty string whenever false is returned. The write needs iResLen of at least 1.
	    if (szRes != null && iResLen > 0)
	        *(System.Int16*)szRes = 0;

	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // The value is copied with truncation to iResLen - 1 characters plus a terminator;
		        // with iResLen 4, a value "Hello" arrives as "Hel". A truncated copy still returns
		        // true, so the caller cannot see that it was cut.
		        SystemString_To_TCharArray (((SellazaAct7FW)((GCHandle)hFramework).Target).GetFieldAsString(cType, new System.String((System.Char*)szName)), szRes, iResLen);
		        // True reports only that the framework was reached, not that the field exists or
		        // has a value.
		        bResult = true;
	        }
        }
	    return bResult;
    }






    /*
    	Function : GetFieldAsDate()

    	Purpose  : Calls Framework for value in string format, converts
    			   to a processible date and returns it.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetFieldAsDate(System.SByte cType, System.UInt16* szName, System.Double* dRes)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
            System.DateTime dt;

	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // The DateTime becomes an OLE Automation double: whole days from the OLE base day,
		        // plus the time of day as a fraction, so noon of day 2 is 2.5. dRes is a required
		        // output pointer here, unlike the string buffers, which are tested first.
		        dt = ((SellazaAct7FW)((GCHandle)hFramework).Target).GetFieldAsDate(cType, new System.String((System.Char*)szName));

		        *dRes = dt.ToOADate ();
		        bResult = true;
	        }
        }
	    return bResult;
    }




    /*
    	Function : GetFieldAsInt()

    	Purpose  : Calls Framework for value in Int32 format, returns it.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetFieldAsInt(System.SByte cType, System.UInt16* szName, System.Int32* iRes)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
            {
		        hFramework = default(System.IntPtr);
		        // *iRes is written only when the framework is reached. On a false return it keeps
		        // whatever the caller put there, so read it only after true.
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        *iRes = ((SellazaAct7FW)((GCHandle)hFramework).Target).GetFieldAsInt (cType, new System.String((System.Char*)szName));
		        bResult = true;
	        }
        }
	    return bResult;
    }




    /*
    	Function : GetFieldAsBool()

    	Purpose  : Calls Framework for value in Boolean format, returns it.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetFieldAsBool(System.SByte cType, System.UInt16* szName, System.Boolean* bRes)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
            {
		        hFramework = default(System.IntPtr);
		        // bRes receives a one-byte managed Boolean, which matches the one-byte U1
		        // convention these entry points use for their return values.
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        *bRes = ((SellazaAct7FW)((GCHandle)hFramework).Target).GetFieldAsBool (cType, new System.String((System.Char*)szName));
		        bResult = true;
	        }
        }
	    return bResult;
    }




    /*
    	Function : GetFieldAsDouble()

    	Purpose  : Calls Framework for value in Double format, returns it.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetFieldAsDouble(System.SByte cType, System.UInt16* szName, System.Double* dRes)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
            {
		        hFramework = default(System.IntPtr);
		        // Same pattern as GetFieldAsInt: *dRes changes only on a true return and holds the
		        // framework's double as is, with no date conversion.
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        *dRes = ((SellazaAct7FW)((GCHandle)hFramework).Target).GetFieldAsDouble (cType, new System.String((System.Char*)szName));
		        bResult = true;
	        }
        }
	    return bResult;
    }




    /*
    	Function : GetFieldAsBinary()

    	Purpose  : Calls Framework for value in Binary format, returns it.	

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetFieldAsBinary(System.SByte cType, System.UInt16* szName, System.Byte* cbRes, System.Int32* piSize)
    {
        System.IntPtr hCheck;
        System.Int32 iSize;
        System.Byte[] myBytes;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        // Nothing is fetched unless both output pointers are present and *piSize gives a
		        // positive capacity. If either is missing, the method still returns true and
		        // leaves the outputs untouched.
		        if (cbRes != null && piSize != null && *piSize > 0)
		        {
			        *cbRes = 0;

			        // The lookup goes through GetFrameworkTarget with the address of the handle
			        // slot, the same four bytes that the inline code in the other wrappers reads.
			        myBytes = GetFrameworkTarget((System.Byte*)lf+4).GetFieldAsBinary(cType, new System.String((System.Char*)szName));

			        // A null array from the framework is reported through the else branch as a
			        // size of 0.
			        if (myBytes != null)
			        {
				        System.Int32 j;
				        System.Int32 iCopyLen;

				        iSize = (myBytes.Length);

				        // The copy length is the smaller of the caller's capacity and the array
				        // length. With capacity 10 and a 25-byte value, 10 bytes are copied and
				        // *piSize is then set to 25, so a returned size above the buffer size
				        // signals truncation.
				        if ((*piSize) < (myBytes.Length))
					        iCopyLen = *piSize;
				        else
					        iCopyLen = iSize;

				        j = 0;

				        // For an empty array this guard skips the do-while, whose body would
				        // otherwise run once and index element 0.
				        if (0 < iCopyLen)
					        do
					        {
						        cbRes[j] = myBytes[j];
						        j = j + 1;
					        }
					        while (j < iCopyLen);

				        *piSize = iSize;
			        }
			        else
			        {
				        *piSize = 0;
			        }
		        }

		        // Success means the framework was reached; whether binary content exists is
		        // reported only through *piSize.
		        bResult = true;
	        }
        }
	    return bResult;
    }



	
    /*
    	Function : AddRecord()

    	Purpose  : Calls the framework AddRecord method.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean AddRecord(System.SByte cType)
    {      
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // The framework's Boolean passes back as is, and this layer keeps no record state
		        // between AddRecord and later calls.
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).AddRecord(cType);
	        }
        }
        return bResult;
    }



	
    /*
    	Function : EditRecord()

    	Purpose  : Calls the framework EditRecord method.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean EditRecord(System.SByte cType)
    {      
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // Same forwarding as AddRecord; the record to edit is whatever the framework's
		        // cursor for cType currently points at.
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).EditRecord(cType);
	        }
        }
        return bResult;
    }




    /*
    	Function : SetStringField()

    	Purpose  : Converts value to processable format, calls Framework for 
    				upload.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetStringField(System.SByte cType, System.UInt16* szFieldName, System.UInt16* szValue)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;

	    if (lf != null)
        {               
            System.String sValue;

            hCheck = default(System.IntPtr);
            hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
            if (((GCHandle)hCheck).Target != null)
            {                
                // With UTF-8 on, the value arrives as NUL-terminated UTF-8 bytes.
                if (g_bUseUTF8)
                {
		            // Counts bytes up to the first zero byte, so the UTF-8 value must be
		            // NUL-terminated. For the bytes of "ab" followed by 0, iLen ends at 2.
		            System.Int32 iLen = 0;
		            while (((System.Byte*)szValue)[iLen] != 0)
		                iLen = iLen + 1;
		            // Only those iLen bytes are decoded, so the terminator never becomes part of
		            // the managed string.
		            sValue = new System.String((System.SByte*)szValue, 0, iLen, System.Text.Encoding.UTF8);
                }
                else
                    sValue = new System.String((System.Char*)szValue);

                hFramework = default(System.IntPtr);
                hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));

			    // Only the value follows the UTF-8 flag. The field name is always read as UTF-16,
			    // so a caller in UTF-8 mode still passes names as wide strings.
			    bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).SetField(cType, new System.String((System.Char*)szFieldName), sValue);
            }
        }

	    return bResult;
    }





    /*
    	Function : SetDateField()

    	Purpose  : Converts value to processable format, calls Framework for 
    				upload.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetDateField(System.SByte cType, System.UInt16* szFieldName, System.Double dValue)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {       
            System.DateTime dty;

            hCheck = default(System.IntPtr);
            hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
            if (((GCHandle)hCheck).Target != null)
            {
				// Reverses the day-plus-fraction form that GetFieldAsDate returns, so 2.5 becomes
				// noon of day 2. FromOADate throws ArgumentException for values outside the OLE
				// Automation range, before the framework is called.
				dty = DateTime.FromOADate(dValue);

                hFramework = default(System.IntPtr);
                hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));

                // Passing a DateTime selects the date overload of SetField.
                bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).SetField(cType, new System.String((System.Char*)szFieldName), dty);
            }
        }

	    return bResult;
    }





    /*
    	Function : SetIntField()

    	Purpose  : Converts value to processable format, calls Framework for 
    				upload.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetIntField(System.SByte cType, System.UInt16* szFieldName, System.Int32 iValue)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;

	    if (lf != null)
        {               
            hCheck = default(System.IntPtr);
            hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
            if (((GCHandle)hCheck).Target != null)
            {                
                hFramework = default(System.IntPtr);
                hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
			    // The argument type picks the Int32 overload of SetField, so each Set*Field
			    // wrapper reaches a different framework overload with the same field-name string.
			    bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).SetField(cType, new System.String((System.Char*)szFieldName), iValue);                
            }
        }

	    return bResult;
    }




    /*
    	Function : SetBoolField()

    	Purpose  : Converts value to processable format, calls Framework for 
    				upload.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetBoolField(System.SByte cType, System.UInt16* szFieldName, [MarshalAs(UnmanagedType.U1)] System.Boolean bValue)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;

	    if (lf != null)
        {               
            hCheck = default(System.IntPtr);
            hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
            if (((GCHandle)hCheck).Target != null)
            {                
                hFramework = default(System.IntPtr);
                hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
			    // bValue arrives as one byte through the U1 marshalling attribute and is forwarded
			    // to the Boolean overload.
			    bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).SetField(cType, new System.String((System.Char*)szFieldName), bValue);                
            }
        }

	    return bResult;
    }




    /*
    	Function : SetDoubleField()

    	Purpose  : Converts value to processable format, calls Framework for 
    				upload.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetDoubleField(System.SByte cType, System.UInt16* szFieldName, System.Double dValue)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;

	    if (lf != null)
        {               
            hCheck = default(System.IntPtr);
            hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
            if (((GCHandle)hCheck).Target != null)
            {                
                hFramework = default(System.IntPtr);
                hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
			    // dValue is forwarded as a plain double; unlike SetDateField, no OLE date
			    // conversion is applied.
			    bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).SetField(cType, new System.String((System.Char*)szFieldName), dValue);                
            }
        }

	    return bResult;
    }




    /*
    	Function : SetBinaryField()

    	Purpose  : Converts value to processable format, calls Framework for 
    				upload.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetBinaryField(System.SByte cType, System.UInt16* szFieldName, System.Byte* pBinary, System.Int32 iSize)
    {
        System.Byte[] myBytes;
        System.Int32 iTemp;
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;

	    if (lf != null)
        {               
            hCheck = default(System.IntPtr);
            hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
            if (((GCHandle)hCheck).Target != null)
            {               
                // The managed array has exactly iSize elements. An iSize of 0 sends an empty
                // array, and a negative iSize makes the array creation throw OverflowException
                // before the framework is called.
                myBytes = new System.Byte[iSize];
				myBytes.Initialize();

                // Reads pBinary[0] through pBinary[iSize - 1], so the caller's buffer must hold at
                // least iSize bytes.
                for (iTemp = 0; iTemp < iSize; iTemp = iTemp + 1)
                {
                    myBytes[iTemp] = pBinary[iTemp];
                }

                hFramework = default(System.IntPtr);
                hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));

			    bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).SetField(cType, new System.String((System.Char*)szFieldName), myBytes);                
            }
        }

	    return bResult;
    }





    /*
    	Function : SaveRecord()

    	Purpose  : Calls the framework SaveRecord 

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SaveRecord(System.SByte cType, [MarshalAs(UnmanagedType.U1)] System.Boolean bSaveRecord)
    {      
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // bSaveRecord is forwarded alongside cType without interpretation; what it changes
		        // is decided by the framework.
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).SaveRecord(cType, bSaveRecord);
	        }
        }
        return bResult;
    }





    /*
    	Function : DeleteRecord()

    	Purpose  : Calls the framework DeleteRecord and returns errorcode.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean DeleteRecord(System.SByte cType, System.UInt16* szId, [MarshalAs(UnmanagedType.U1)] System.Boolean bDeleteChildren)
    {      
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // szId names the record as UTF-16 text, and bDeleteChildren is forwarded as is.
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).DeleteRecord(cType, new System.String((System.Char*)szId), bDeleteChildren);
	        }
        }
        return bResult;
    }
 




    /*
    	Function : CompleteRecordUsingCode()

    	Purpose  : Calls the framework CompleteRecord and returns errorcode.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean CompleteRecordUsingCode(System.SByte cType, System.UInt16* szId, [MarshalAs(UnmanagedType.U1)] System.Boolean bCompleteChildren, System.UInt16* sCode)
    {      
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // Both szId and sCode are read up to their NUL terminators, in that order, and the
		        // framework's Boolean is returned unchanged.
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).CompleteRecord(cType, new System.String((System.Char*)szId), bCompleteChildren, new System.String((System.Char*)sCode));
	        }
        }
        return bResult;
    }
 





    /*
    	Function : GetUserList()

    	Purpose  : Calls the framework GetUserList and returns errorcode.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetUserList(System.UInt16* szRes, System.Int32 iResLen)
    {         
	    // Fixes bGetLoginName to false. Clearing the buffer and copying the result both happen in
	    // GetUserList2.
	    return GetUserList2(szRes, iResLen, false);
    }


    /// <summary>
    /// Hands bGetLoginName to the framework and copies its single-string user list into szRes with
    /// the same clearing and truncation rules as GetFieldAsString.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetUserList2(System.UInt16* szRes, System.Int32 iResLen, [MarshalAs(UnmanagedType.U1)] System.Boolean bGetLoginName)
    {           
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (szRes != null && iResLen > 0)
	        *(System.Int16*)szRes = 0;

	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        SystemString_To_TCharArray (((SellazaAct7FW)((GCHandle)hFramework).Target).GetUserList(bGetLoginName), szRes, iResLen);
		        bResult = true;
	        }
        }
	    return bResult;
    }





    /*
    	Function : GetUserId()

    	Purpose  : Calls the framework GetUserId and returns errorcode.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetUserId(System.UInt16* szUserName, System.UInt16* szRes, System.Int32 iResLen)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;

	    if (szRes != null && iResLen > 0)
	        *(System.Int16*)szRes = 0;

	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // szUserName is read as UTF-16. The id comes back as text and is truncated to
		        // iResLen - 1 characters like the other string getters.
		        SystemString_To_TCharArray (((SellazaAct7FW)((GCHandle)hFramework).Target).GetUserId(new System.String((System.Char*)szUserName)), szRes, iResLen);
		        bResult = true;
	        }
        }
	    return bResult;
    }






    /*
    	Function : GetLastACTError()

    	Purpose  : The ACT DLL sets the string g_* if there are serious errors,
    				This function calls the DLL to retrieve the string
    				and returns it to the user.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetLastACTError(System.UInt16* szResult, System.Int32 iLength, System.Int32* iExceptionType)
    {
        // iExceptionType is cleared first, so a false return caused by a missing or zero-length
        // buffer still leaves a defined 0.
        if (iExceptionType != null)
            *iExceptionType = 0;

	    if (szResult != null && iLength != 0)
	    {
		     *szResult = 0;

		    // The stored type is 1 when SellazaErrorLogWrite was given an exception and 0 when it
		    // was not.
		    if (iExceptionType != null)
			    *iExceptionType = g_iExceptionType;

            // Copies the message from the most recent SellazaErrorLogWrite with the usual
            // truncation. Reading does not clear it, so repeated calls return the same text.
            SystemString_To_TCharArray (new System.String((System.Char*)g_tcLastError), szResult, iLength);

		    return true;
	    }
	    else
		    return false;
    }





    /*
    	Function : SetErrorLogPath()

    	Purpose  : The ACT DLL sets the path where you want the error logging
    				to be written to.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetErrorLogPath(System.UInt16* szPath)
    {
	    // The previous path buffer is released first, so a second call replaces the path rather
	    // than adding to it.
	    if (g_tcErrorLogPath != null)
		    delete(g_tcErrorLogPath);

	    // Allocates two bytes per UTF-16 unit plus two for the terminator, so a 10-character path
	    // takes 22 bytes. szPath must be non-null for wcslen.
	    g_tcErrorLogPath = ((UInt16*) @new (wcslen (szPath) * 2u + 2u));

        wcscpy(g_tcErrorLogPath, szPath);

	    // Always returns true. The path is not opened here, so any problem with it shows up only
	    // when SellazaErrorLogWrite appends to the file.
	    return true;
    }





    /*
    	Function : GetGroupList()

    	Purpose  : Called by the helper to return the list of valid groups 
    				and the current users access list.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetGroupList(System.UInt16* szRes, System.Int32 iResLen)
    {   
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (szRes != null && iResLen > 0)
	        *(System.Int16*)szRes = 0; 

	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // The whole group list comes back as one string, cleared first and truncated to
		        // the buffer like the other text getters.
		        SystemString_To_TCharArray (((SellazaAct7FW)((GCHandle)hFramework).Target).GetGroupList(), szRes, iResLen);
		        bResult = true;
	        }
        }
	    return bResult;
    }



	/// <summary>
	/// szRes is an input here, not a result buffer: the whole string goes to the framework, and the
	/// framework's Boolean is returned.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetGroups(System.UInt16* szRes)
    {   
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).SetGroups(new System.String((System.Char*)szRes));
	        }
        }

	    return bResult;
    }




	/// <summary>
	/// Same shape as SetGroups, with the single UTF-16 string forwarded to the framework's
	/// SetDefaultGroup.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetDefaultGroup(System.UInt16* szRes)
    {   
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).SetDefaultGroup(new System.String((System.Char*)szRes));
	        }
        }
	    return bResult;
    }





    /*
    	Function : SetFlag()

    	Purpose  : Instructs the helper to allow the operation of a function.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetFlag(System.SByte cType, System.UInt16* szFlag, [MarshalAs(UnmanagedType.U1)] System.Boolean bValue)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {

		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        // szFlag names the flag and bValue sets it for the given cType; the framework's
		        // own result becomes the return value.
		        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).SetFlag(cType, new System.String((System.Char*)szFlag), bValue);
	        }
        }

	    return bResult;
    }





    /*
    	Function : GetCount()

    	Purpose  : Returns the number of records in a type.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetCount(System.SByte cType, System.Int32* iCount)
    {
        System.IntPtr hCheck;
        System.Boolean bResult;

        bResult = false;

	    // -1 is written first, so a caller can tell an unreached framework apart from a type with
	    // zero records.
	    if (iCount != null)
	        *iCount = (-1);

	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        // The extra iCount test makes a null output pointer return false here, unlike
	        // GetGroupCount, which returns true without writing.
	        if (((GCHandle)hCheck).Target != null && iCount != null)
	        {
		        *iCount = GetFrameworkTarget((System.Byte*)lf+4).GetCount(cType);
		        bResult = true;
	        }
        }
	    return bResult;
    }




    /*
    	Function : FixMemory()

    	Purpose  : Calls the framework to perform a gc to tidy things up.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean FixMemory()
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        ((SellazaAct7FW)((GCHandle)hFramework).Target).FixMemory();
		        // True means only that the framework call was made; the call itself reports
		        // nothing back.
		        bResult = true;
	        }
        }
	    return bResult;
    }

	/*
		Function : EnableUTF()

		Purpose  : Sets the flag for UTF-8 rather than Unicode TCHAR communication
					between ACT and PB.

	*/
	[return: MarshalAs(UnmanagedType.U1)]
    static public System.Boolean EnableUTF([MarshalAs(UnmanagedType.U1)] bool bEnableUTF)
    {
		// The flag is read only by SetStringField for its value argument; every other string
		// crossing this boundary stays UTF-16. It is a process-wide static and applies to every
		// later call until changed.
		g_bUseUTF8 = bEnableUTF;

	    return true;
    }

    /*
    	Function : GetGroupCount()

    	Purpose  : Returns the number of groups in a type.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetGroupCount(System.SByte cType, System.Int32* iCount)
    {
        System.IntPtr hCheck;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        // With a null iCount the framework is not called, yet true is still returned.
		        if (iCount != null)
			        *iCount = GetFrameworkTarget((System.Byte*)lf+4).GetGroupCount(cType);

		        bResult = true;
	        }
        }

        return bResult;
    }

    /*
    	Function : GetCurrentGroupIndex()

    	Purpose  : Returns the index of the current group in a type.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetCurrentGroupIndex(System.SByte cType, System.Int32* iGroup)
    {
        System.IntPtr hCheck;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        // Same as GetGroupCount: a null iGroup skips the framework call but still yields
		        // true.
		        if (iGroup != null)
			        *iGroup = GetFrameworkTarget((System.Byte*)lf+4).GetCurrentGroupIndex(cType);

		        bResult = true;
	        }
        }

	    return bResult;
    }

    /*
    	Function : SetCurrentGroupIndex()

    	Purpose  : Sets the index of the current group in a type.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean SetCurrentGroupIndex(System.SByte cType, System.Int32 iGroup)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        hFramework = default(System.IntPtr);
		        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
		        ((SellazaAct7FW)((GCHandle)hFramework).Target).SetCurrentGroupIndex(cType, iGroup);

		        // Any result of the framework's SetCurrentGroupIndex is ignored. True means the
		        // call was made, not that iGroup was in range.
		        bResult = true;
	        }
        }

	    return bResult;
    }

    /////////////////////////////////////////////////////////////////////////
	// Helper functions used by all
	/////////////////////////////////////////////////////////////////////////

    /*
    	Function : SystemString_To_TCharArray()

    	Purpose  : Helps out with the transition between .NET strings and c strings.

    */
    static unsafe public void SystemString_To_TCharArray(System.String pSource, System.UInt16* szDest, System.Int32 iDestLength)
    {
        // Writing the terminator first guarantees an empty string in szDest even when pSource is
        // null.
        if (szDest != null && iDestLength > 0)
            *szDest = 0;

	    if (pSource != null && szDest != null && iDestLength > 0)
	    {
		    System.Int32 iSourceLength;
		    System.Int32 j;

		    iSourceLength = pSource.Length;

		    j = 0;
	        // Stops one short of iDestLength to leave room for the terminator. With iDestLength 1,
	        // nothing is copied and only the NUL is written.
	        while(j < iSourceLength && j < iDestLength - 1)
	        {
		        // Each UTF-16 code unit is copied as is, so a surrogate pair can be split at the
		        // truncation point.
		        szDest[j] = pSource[j];

		        j = j + 1;
	        }

		    // j is the count of characters copied, never more than iDestLength - 1, so this write
		    // stays inside the buffer.
		    szDest[j] = 0;
	    }
    }

    static public System.String DateTimeToSellazaString(System.DateTime dt)
    {
        System.String fmt;
        fmt = "yyyy-MM-dd HH:mm:ss";
        // The invariant culture with this pattern always gives a 19-character, zero-padded,
        // 24-hour text, whatever the machine's locale.
        return (dt.ToString(fmt, System.Globalization.DateTimeFormatInfo.InvariantInfo));
    }
    
    
    static public System.SByte ToHelperDllType(System.SByte cType)
    {
        System.SByte eff;

        // Subtracting 65 turns cType into an offset. For example, 67 is offset 2 and becomes 89,
        // and offsets 3 and 19 both yield 65. Offsets 6, 7, 13 and 14 give 71, 72, 78 and 79,
        // which equal 65 plus the offset, so those inputs come back unchanged, as any unlisted
        // code does through the default.
        switch (cType - (65))
        {
            case 0:
                eff = 67;
                break;
                
            case 2:
                eff = 89;
                break;
                
            case 19:
                eff = 65;
                break;
                
            case 3:
                eff = 65;
                break;
                
            case 6:
                eff = 71;
                break;
                
            case 7:
                eff = 72;
                break;
                
            case 13:
                eff = 78;
                break;
                
            case 14:
                eff = 79;
                break;
                
            default:
                eff = cType;
                break;
                
        }

        return eff;
    }



    /// <summary>
    /// pHandle must point at the 32-bit handle slot, lf + 4, not at lf itself; pointing at the
    /// block's start would read the wrong four bytes.
    /// </summary>
    static unsafe public SellazaAct7FW GetFramework(void* pHandle)
    {
        System.IntPtr hFramework;

        hFramework = default(System.IntPtr);
        hFramework = new System.IntPtr(*(Int32*)pHandle);
        return (SellazaAct7FW)((GCHandle)hFramework).Target;
    }
    
    
    
    /// <summary>
    /// Performs the same read as GetFramework. The wrappers that call it pass lf + 4, the slot Open
    /// fills.
    /// </summary>
    static unsafe public SellazaAct7FW GetFrameworkTarget(void* pHandle)
    {
        System.IntPtr hFramework;

        hFramework = default(System.IntPtr);
        hFramework = new System.IntPtr(*(Int32*)pHandle);
        return (SellazaAct7FW)((GCHandle)hFramework).Target;
    }

    static public System.String FixDisplayNameCapitlization (System.String sDisplayName)
    {
       	// Only names equal to their upper-case form are changed, so mixed-case names pass through
       	// untouched; the length test skips the empty string.
       	if (sDisplayName.Length > 0 && sDisplayName.Equals (sDisplayName.ToUpper ()))
        {
     		sDisplayName = sDisplayName.ToLower ();
	    	// Lower-cases everything, then upper-cases only the first character: "FIRST_NAME"
	    	// becomes "First_name".
	    	sDisplayName = sDisplayName.Substring (0, 1).ToUpper () + sDisplayName.Substring (1);

            System.Int32 _p;
            System.String sUnderscore = "_";

            SellazaLogWrite ("Before fix: " + sDisplayName);

            _p = 0;
            do
            {
               	// The search starts at _p, which after each step points just past the underscore
               	// last handled, so each underscore is visited once.
               	_p = sDisplayName.IndexOf ('_', _p);
               	if (_p < 0)
                    break;

			    _p = _p + 1; 

                // An underscore at the very end has no character after it, so the loop ends there:
                // "ABC_" stays "Abc_".
                if (_p >= sDisplayName.Length)
                    break;

			    // Rebuilds the string with the character after the underscore upper-cased, so
			    // "First_name" becomes "First_Name"; the string's length does not change.
			    sDisplayName = sDisplayName.Substring (0, _p-1) + sUnderscore + sDisplayName.Substring (_p, 1).ToUpper () + sDisplayName.Substring (_p + 1);
            }
            while (_p >= 0);
        }

        return sDisplayName;
    }

    /////////////////////////////////////////////////////////////////////////
	// Globals
	/////////////////////////////////////////////////////////////////////////

    // The native block holding the framework: a GCHandle to the SellazaAct7FW in bytes 4..7.
    static unsafe void* lf;
    /// <summary>
    /// Native buffer owned by SellazaErrorLogWrite, freed and reallocated on each call, and read by
    /// GetLastACTError.
    /// </summary>
    static unsafe System.UInt16* g_tcLastError;
    /// <summary>
    /// 1 when the last recorded error came with an exception, otherwise 0.
    /// </summary>
    static System.Int32 g_iExceptionType;
    /// <summary>
    /// Native copy of the log path owned by SetErrorLogPath. While it is null, errors go only to
    /// trace, not to a file.
    /// </summary>
    static unsafe System.UInt16* g_tcErrorLogPath;
    /// <summary>
    /// Starts false, so input is read as UTF-16 until EnableUTF(true) is called.
    /// </summary>
    static System.Boolean g_bUseUTF8;

    /*
    	Function : Open()

    	Purpose  : Creates the framework on the first call, then logs on to
    			   the act database and opens every table.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean Open(System.UInt16* szDatabase, System.UInt16* szUser, System.UInt16* szPassword)
    {
        System.IntPtr hCheck;
        System.IntPtr hFramework;
        System.Boolean bResult;

        bResult = false;
	    // The block is created on the first call only. Later calls reuse the same framework object
	    // and forward to its Open again.
	    if (lf == null)
	    {
	        // Eight bytes are allocated, and the handle is written as a 32-bit integer into bytes
	        // 4 to 7. GCHandle.Alloc without a type gives a normal handle, which keeps the
	        // framework alive between calls.
	        lf = @new(8u);
	        *(Int32*)((System.Byte*)lf+4) = GCHandle.ToIntPtr(GCHandle.Alloc(new SellazaAct7FW())).ToInt32();
	    }

	    hCheck = default(System.IntPtr);
	    hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	    if (((GCHandle)hCheck).Target != null)
	    {
	        hFramework = default(System.IntPtr);
	        hFramework = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        // Database, user and password are each read as UTF-16 up to their terminators, and the
	        // framework's result becomes the return value.
	        bResult = ((SellazaAct7FW)((GCHandle)hFramework).Target).Open(new System.String((System.Char*)szDatabase), new System.String((System.Char*)szUser), new System.String((System.Char*)szPassword));
	    }
	    return bResult;
    }

    /*
    	Function : GetFieldList()

    	Purpose  : Returns the field list of a type, one CreateFieldInfo
    				entry per field.

    */
    [return: MarshalAs(UnmanagedType.U1)]
    static unsafe public System.Boolean GetFieldList(System.SByte cType, System.UInt16* szRes, System.Int32 iResLen)
    {
        System.IntPtr hCheck;
        System.String sList;
        System.Boolean bResult;

        bResult = false;
	    if (szRes != null && iResLen > 0)
	        *(System.Int16*)szRes = 0;

	    if (lf != null)
        {
	        hCheck = default(System.IntPtr);
	        hCheck = new System.IntPtr(*(Int32*)((System.Byte*)lf+4));
	        if (((GCHandle)hCheck).Target != null)
	        {
		        sList = GetFrameworkTarget((System.Byte*)lf+4).GetFieldList(cType);
		        SystemString_To_TCharArray (sList, szRes, iResLen);
		        // Unlike the other string getters, the result reflects the framework's answer: a
		        // null list leaves the cleared buffer and returns false.
		        bResult = (sList != null);
	        }
        }
	    return bResult;
    }

    /*
    	Function : SellazaLogWrite()

    	Purpose  : Writes a trace line.

    */
    static public void SellazaLogWrite(System.String sText)
    {
        // Goes to whatever trace listeners the process has registered.
        System.Diagnostics.Trace.WriteLine(sText);
    }

    /*
    	Function : SellazaErrorLogWrite()

    	Purpose  : Keeps the error as the last error (type 1 when an exception
    				is given) and appends it to the error log file once
    				SetErrorLogPath has set one.

    */
    static unsafe public void SellazaErrorLogWrite(System.String sError, System.Exception e)
    {
        // The previous message buffer is released first, so only the most recent error is kept.
        if (g_tcLastError != null)
            delete(g_tcLastError);

        // Two bytes per character plus two for the terminator, so "Bad id" (6 characters) needs 14
        // bytes.
        g_tcLastError = ((UInt16*) @new ((UInt32)sError.Length * 2u + 2u));
        // fixed pins sError so that wcscpy can read its characters, including the NUL that .NET
        // keeps after a string's last character.
        fixed (System.Char* szError = sError)
            wcscpy(g_tcLastError, (UInt16*)szError);

        // Marks whether an exception accompanied the message; GetLastACTError later reports this
        // value.
        g_iExceptionType = (e != null) ? 1 : 0;

        SellazaLogWrite(sError);
        // Appending creates the file if it does not exist. The line is written only after
        // SetErrorLogPath has set a path, and always after the trace write.
        if (g_tcErrorLogPath != null)
            System.IO.File.AppendAllText(new System.String((System.Char*)g_tcErrorLogPath), sError + System.Environment.NewLine);
    }
}
