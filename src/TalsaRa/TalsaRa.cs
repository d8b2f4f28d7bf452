/*
 * Exposes a flat set of static functions, taking pointers and plain values, that forward each call
 * to a managed framework object reached through a native wrapper struct. Almost every call reads
 * the shared ObjAct7APIWrapper pointer, takes the managed SellazaAct7FW object from a GCHandle
 * stored four bytes into that struct, and returns false without calling the framework when either
 * is missing. Null-terminated char pointers become managed strings on the way in, and string
 * results go back through caller-owned buffers via SystemString_To_TCharArray, which truncates and
 * terminates them. Shared static state holds the log and error-log paths, the last error text and
 * its exception code, and the UTF and HTML-stripping flags. SetFlag creates the wrapper when none
 * exists; until a wrapper exists, the other wrappers return false.
 */
using Act.Framework;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
namespace TalsaRa {
#pragma warning disable IDE1006
	internal partial class Module1
	{
		/// <summary>
		/// Allocates p0 bytes of unmanaged memory with AllocHGlobal; anything obtained here must be
		/// released with DeleteArray, never left to the garbage collector.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static void* NewArray(uint p0) => (void*)Marshal.AllocHGlobal((int)p0);

		/// <summary>
		/// Releases a block from NewArray; the log path, error-log path and last-error buffers are
		/// freed through it before they are replaced.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static void DeleteArray(void* p0) => Marshal.FreeHGlobal((IntPtr)p0);

		/// <summary>
		/// Same allocation as NewArray; SetFlag uses it for the raw wrapper struct, which is
		/// released with delete.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static void* @new(uint p0) => (void*)Marshal.AllocHGlobal((int)p0);

		[SuppressUnmanagedCodeSecurity]
		internal unsafe static void delete(void* p0) => Marshal.FreeHGlobal((IntPtr)p0);

		/// <summary>
		/// Ignores all three arguments and returns 1 for every reason code.
		/// </summary>
		internal unsafe static int DllMain(void* __unnamed000, uint ul_reason_for_call, void* __unnamed002)
		{
			return 1;
		}

		internal static void DllEnsureInit()
		{
		}

		internal static void DllForceTerm()
		{
		}

		/// <summary>
		/// Sorts the records of kind cType by szField. Like most wrappers below, it returns false
		/// when the wrapper or its framework object is missing, and otherwise returns whatever the
		/// framework reports.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool Sort(sbyte cType, char* szField, [MarshalAs(UnmanagedType.U1)] bool bAscending)
		{
			bool result = false;
			// The wrapper pointer stays null until SetFlag creates it, so each entry point has to
			// check it before dereferencing.
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			// The second check covers a wrapper whose handle slot resolves to no object, for
			// example after ReleaseSellazaAct7APIWrapper has run.
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).Sort(cType, new string(szField), bAscending);
			}
			return result;
		}

		/// <summary>
		/// Same as Sort, with an extra szTypes string passed through to a different framework
		/// overload.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SortTypes(sbyte cType, char* szTypes, char* szField, [MarshalAs(UnmanagedType.U1)] bool bAscending)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).Sort(cType, new string(szTypes), new string(szField), bAscending);
			}
			return result;
		}

		/// <summary>
		/// Sort overload that also passes the parent type letter and the parent's szData to the
		/// framework.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SortByParent(sbyte cType, sbyte cParentType, char* szData, char* szField, [MarshalAs(UnmanagedType.U1)] bool bAscending)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).Sort(cType, cParentType, new string(szData), new string(szField), bAscending);
			}
			return result;
		}

		/// <summary>
		/// Returns false both when no wrapper exists and when the framework reports closed, so
		/// callers cannot tell those two cases apart.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool IsOpen()
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).IsOpen();
			}
			return result;
		}

		/// <summary>
		/// Moves the cursor for record kind cType to its first record and returns the framework's
		/// success flag.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool MoveFirst(sbyte cType)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).MoveFirst(cType);
			}
			return result;
		}

		/// <summary>
		/// Advances the cursor for cType; the framework result is passed through unchanged.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool MoveNext(sbyte cType)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).MoveNext(cType);
			}
			return result;
		}

		/// <summary>
		/// Positions the cursor for cType on the record whose id is szId.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool MoveToRecord(sbyte cType, char* szId)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).MoveToRecord(cType, new string(szId));
			}
			return result;
		}

		/// <summary>
		/// Positions the cursor for cType at index iPos; this file does not check the range, so the
		/// framework decides what an out-of-range index does.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool MoveToPos(sbyte cType, int iPos)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).MoveToPos(cType, iPos);
			}
			return result;
		}

		/// <summary>
		/// Copies the named field of the current cType record into szRes as text, truncated to
		/// iResLen - 1 characters.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetFieldAsString(sbyte cType, char* szName, char* szRes, int iResLen)
		{
			bool result = false;
			// Clearing the buffer first means the caller sees an empty string on every path that
			// writes nothing else, including the early false return.
			if (szRes != null && iResLen > 0)
			{
				*szRes = '\0';
			}
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				string sData = AccessPtrSellazaAct7FW(objPtr).GetFieldAsString(cType, new string(szName));
				// A null field value leaves the buffer empty but still returns true; only a
				// missing wrapper gives false.
				if (sData != null)
				{
					SystemString_To_TCharArray(sData, szRes, iResLen);
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Returns the date as an OLE Automation double, the same encoding SetDateField reads back
		/// with FromOADate; dRes must point to writable storage.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetFieldAsDate(sbyte cType, char* szName, double* dRes)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				*dRes = AccessPtrSellazaAct7FW(objPtr).GetFieldAsDate(cType, new string(szName)).ToOADate();
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Writes the named field as an int into *iRes and returns true after any framework call
		/// that does not throw.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetFieldAsInt(sbyte cType, char* szName, int* iRes)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				*iRes = AccessPtrSellazaAct7FW(objPtr).GetFieldAsInt(cType, new string(szName));
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Writes the named field as a bool into *bRes; bRes must be writable.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetFieldAsBool(sbyte cType, char* szName, bool* bRes)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				*bRes = AccessPtrSellazaAct7FW(objPtr).GetFieldAsBool(cType, new string(szName));
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Writes the named field as a double into *dRes.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetFieldAsDouble(sbyte cType, char* szName, double* dRes)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				*dRes = AccessPtrSellazaAct7FW(objPtr).GetFieldAsDouble(cType, new string(szName));
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Copies a binary field into cbRes and uses *piSize both ways: on input it is the buffer
		/// capacity, and on output it is the full field length.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetFieldAsBinary(sbyte cType, char* szName, byte* cbRes, int* piSize)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				SellazaAct7FW sellazaAct7FW = AccessPtrSellazaAct7FW(objPtr);
				// If the buffer or size pointer is null, or the capacity is zero or less, the
				// framework is never queried but the method still returns true.
				if (cbRes != null && piSize != null && *piSize > 0)
				{
					*cbRes = 0;
					// The first byte is zeroed before the read, so a caller that checks only
					// cbRes[0] sees zero when the field turns out empty.
					byte[] fieldAsBinary = sellazaAct7FW.GetFieldAsBinary(cType, new string(szName));
					if (fieldAsBinary != null)
					{
						int iLength = fieldAsBinary.Length;
						// Copies min(capacity, length). Example: capacity 4 and a 10-byte field
						// copy 4 bytes and set *piSize to 10, so the caller can detect truncation
						// and retry with a 10-byte buffer.
						int iCopy = (*piSize < iLength) ? *piSize : iLength;
						for (int i = 0; i < iCopy; i++)
						{
							cbRes[i] = fieldAsBinary[i];
						}
						*piSize = iLength;
					}
					else
					{
						*piSize = 0;
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Asks the framework to start a new record of kind cType; the values are then set with the
		/// Set*Field calls and stored with SaveRecord.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool AddRecord(sbyte cType)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).AddRecord(cType);
			}
			return result;
		}

		/// <summary>
		/// Asks the framework to put the current cType record into edit mode before the Set*Field
		/// calls.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool EditRecord(sbyte cType)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).EditRecord(cType);
			}
			return result;
		}

		/// <summary>
		/// Sets a text field on the current cType record through the string overload of SetField.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetStringField(sbyte cType, char* szFieldName, char* szValue)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				string value = g_bUseUTF8 ? new string(szValue) : new string(szValue);
				result = AccessPtrSellazaAct7FW(objPtr).SetField(cType, new string(szFieldName), value);
			}
			return result;
		}

		/// <summary>
		/// Converts the OLE Automation double with FromOADate, which throws ArgumentException for
		/// values outside the range it accepts.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetDateField(sbyte cType, char* szFieldName, double dValue)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				DateTime value = DateTime.FromOADate(dValue);
				result = AccessPtrSellazaAct7FW(objPtr).SetField(cType, new string(szFieldName), value);
			}
			return result;
		}

		/// <summary>
		/// Passes iValue to the int overload of SetField.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetIntField(sbyte cType, char* szFieldName, int iValue)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SetField(cType, new string(szFieldName), iValue);
			}
			return result;
		}

		/// <summary>
		/// Passes bValue to the bool overload of SetField.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetBoolField(sbyte cType, char* szFieldName, [MarshalAs(UnmanagedType.U1)] bool bValue)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SetField(cType, new string(szFieldName), bValue);
			}
			return result;
		}

		/// <summary>
		/// Passes dValue to the double overload of SetField.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetDoubleField(sbyte cType, char* szFieldName, double dValue)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SetField(cType, new string(szFieldName), dValue);
			}
			return result;
		}

		/// <summary>
		/// Copies iSize bytes from pBinary into a new managed array and hands it to SetField; iSize
		/// 0 sends an empty array, and pBinary must hold at least iSize bytes.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetBinaryField(sbyte cType, char* szFieldName, byte* pBinary, int iSize)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				byte[] pabValue = new byte[iSize];
				for (int i = 0; i < iSize; i++)
				{
					pabValue[i] = pBinary[i];
				}
				result = AccessPtrSellazaAct7FW(objPtr).SetField(cType, new string(szFieldName), pabValue);
			}
			return result;
		}

		/// <summary>
		/// Passes bSaveRecord straight to the framework, which decides what each value of the flag
		/// means for the pending record.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SaveRecord(sbyte cType, [MarshalAs(UnmanagedType.U1)] bool bSaveRecord)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SaveRecord(cType, bSaveRecord);
			}
			return result;
		}

		/// <summary>
		/// Deletes the cType record with id szId; bDeleteChildren is forwarded unchanged.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool DeleteRecord(sbyte cType, char* szId, [MarshalAs(UnmanagedType.U1)] bool bDeleteChildren)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).DeleteRecord(cType, new string(szId), bDeleteChildren);
			}
			return result;
		}

		/// <summary>
		/// Forwards to the framework's CompleteRecord with the record id, the children flag and the
		/// code string sCode.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool CompleteRecordUsingCode(sbyte cType, char* szId, [MarshalAs(UnmanagedType.U1)] bool bCompleteChildren, char* sCode)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).CompleteRecord(cType, new string(szId), bCompleteChildren, new string(sCode));
			}
			return result;
		}

		/// <summary>
		/// Shorthand for GetUserList2 with bGetLoginName false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetUserList(char* szRes, int iResLen)
		{
			return GetUserList2(szRes, iResLen, bGetLoginName: false);
		}

		/// <summary>
		/// Writes the framework's user list into szRes, after clearing it, truncated to iResLen - 1
		/// characters; bGetLoginName selects which form the framework returns.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetUserList2(char* szRes, int iResLen, [MarshalAs(UnmanagedType.U1)] bool bGetLoginName)
		{
			bool result = false;
			if (szRes != null && iResLen > 0)
			{
				*szRes = '\0';
			}
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				SystemString_To_TCharArray(AccessPtrSellazaAct7FW(objPtr).GetUserList(bGetLoginName), szRes, iResLen);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Looks up szUserName and writes the resulting id into szRes; a null id leaves the cleared
		/// buffer empty while the result is still true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetUserId(char* szUserName, char* szRes, int iResLen)
		{
			bool result = false;
			if (szRes != null && iResLen > 0)
			{
				*szRes = '\0';
			}
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				SystemString_To_TCharArray(AccessPtrSellazaAct7FW(objPtr).GetUserId(new string(szUserName)), szRes, iResLen);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Replaces the global log path with an unmanaged copy of szPath, freeing any earlier copy
		/// first; szPath must not be null.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetLogPath(char* szPath)
		{
			if (g_tcLogPath != null)
			{
				DeleteArray(g_tcLogPath);
			}
			// Scans to the terminator to measure the string; an empty path leaves szEnd on the
			// terminator itself.
			char* szEnd = szPath;
			if (*szPath != '\0')
			{
				do
				{
					szEnd++;
				}
				while (*szEnd != '\0');
			}
			// Counts the terminator too. Example: a 4-character path gives uLength 5, then uBytes
			// 10, because each char takes two bytes.
			uint uLength = (uint)(szEnd - szPath + 1);
			uint uBytes;
			// Doubling a length above int.MaxValue would overflow 32 bits, so larger lengths are
			// clamped to uint.MaxValue instead.
			if (uLength <= int.MaxValue)
			{
				uBytes = uLength << 1;
			}
			else
			{
				uBytes = uint.MaxValue;
			}
			g_tcLogPath = (char*)NewArray(uBytes);
			char* szFrom = szPath;
			char* szTo = g_tcLogPath;
			char cChar;
			// The do-while copies the terminator as well, because the test runs after the store.
			do
			{
				cChar = *szFrom;
				*szTo = cChar;
				szFrom++;
				szTo++;
			}
			while (cChar != '\0');
			// Logs a first line as soon as the new path is in place.
			SellazaLogWrite("Logging Enabled");
			return true;
		}

		/// <summary>
		/// Returns the last error text saved by SellazaErrorLogWrite, together with its exception
		/// code in *iExceptionType.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetLastACTError(char* szResult, int iLength, int* iExceptionType)
		{
			// The code is reset to 0 first, so a call rejected for lacking a buffer still reports
			// 0 rather than a stale value.
			if (iExceptionType != null)
			{
				*iExceptionType = 0;
			}
			// Only a null buffer or a zero length is rejected here; a negative length passes but
			// SystemString_To_TCharArray then writes nothing more.
			if (szResult != null && iLength != 0)
			{
				*szResult = '\0';
				if (iExceptionType != null)
				{
					*iExceptionType = g_iExceptionType;
				}
				// If no error has been recorded, g_tcLastError is null and new string(null) gives
				// an empty string, so an empty text is returned with true.
				SystemString_To_TCharArray(new string(g_tcLastError), szResult, iLength);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same copy-and-replace logic as SetLogPath, for the error-log path; it writes no log
		/// line.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetErrorLogPath(char* szPath)
		{
			if (g_tcErrorLogPath != null)
			{
				DeleteArray(g_tcErrorLogPath);
			}
			char* szEnd = szPath;
			if (*szPath != '\0')
			{
				do
				{
					szEnd++;
				}
				while (*szEnd != '\0');
			}
			uint uLength = (uint)(szEnd - szPath + 1);
			uint uBytes;
			if (uLength <= int.MaxValue)
			{
				uBytes = uLength << 1;
			}
			else
			{
				uBytes = uint.MaxValue;
			}
			g_tcErrorLogPath = (char*)NewArray(uBytes);
			char* szFrom = szPath;
			char* szTo = g_tcErrorLogPath;
			char cChar;
			do
			{
				cChar = *szFrom;
				*szTo = cChar;
				szFrom++;
				szTo++;
			}
			while (cChar != '\0');
			return true;
		}

		/// <summary>
		/// Writes the framework's group list into szRes after clearing it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetGroupList(char* szRes, int iResLen)
		{
			bool result = false;
			if (szRes != null && iResLen > 0)
			{
				*szRes = '\0';
			}
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				SystemString_To_TCharArray(AccessPtrSellazaAct7FW(objPtr).GetGroupList(), szRes, iResLen);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Hands the szRes text to the framework's SetGroups; despite the parameter name, this is
		/// input only.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetGroups(char* szRes)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SetGroups(new string(szRes));
			}
			return result;
		}

		/// <summary>
		/// Hands szRes to the framework as the default group.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetDefaultGroup(char* szRes)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SetDefaultGroup(new string(szRes));
			}
			return result;
		}

		/// <summary>
		/// Sets a named flag, and is the one method here that creates the shared wrapper when none
		/// exists yet.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetFlag(sbyte cType, char* szFlag, [MarshalAs(UnmanagedType.U1)] bool bValue)
		{
			bool result = false;
			if (ObjAct7APIWrapper == null)
			{
				// Takes raw unmanaged memory the size of the wrapper struct;
				// CreateObjAct7APIWrapper builds the wrapper inside it.
				SellazaAct7APIWrapper* ptr = (SellazaAct7APIWrapper*)@new((uint)sizeof(SellazaAct7APIWrapper));
				// flag is set once the pointer has been handed off, so the catch frees the raw
				// block only when construction threw and the memory is not owned by a wrapper.
				bool flag = false;
				SellazaAct7APIWrapper* objAct7APIWrapper;
				try
				{
					if (ptr != null)
					{
						objAct7APIWrapper = CreateObjAct7APIWrapper(ptr);
						flag = true;
					}
					else
					{
						objAct7APIWrapper = null;
						flag = true;
					}
				}
				catch
				{
					if (!flag)
					{
						delete(ptr);
					}
					throw;
				}
				// The result is stored even when allocation failed and it is null, so the next
				// call attempts creation again.
				ObjAct7APIWrapper = objAct7APIWrapper;
				if (objAct7APIWrapper == null)
				{
					return result;
				}
			}
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SetFlag(cType, new string(szFlag), bValue);
			}
			return result;
		}

		/// <summary>
		/// Writes the record count for cType; *iCount is preset to -1 so a failed call leaves a
		/// value that cannot be a real count.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetCount(sbyte cType, int* iCount)
		{
			bool result = false;
			if (iCount != null)
			{
				*iCount = -1;
			}
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			// A null iCount makes the call return false without asking the framework.
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null && iCount != null)
			{
				*iCount = AccessPtrSellazaAct7FW(objPtr).GetCount(cType);
				result = true;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool FixMemory()
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				AccessPtrSellazaAct7FW(objPtr).FixMemory();
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Only stores the flag; nothing in this file calls the framework here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool EnableUTF([MarshalAs(UnmanagedType.U1)] bool bEnableUTF)
		{
			g_bUseUTF8 = bEnableUTF;
			return true;
		}

		/// <summary>
		/// Returns true whenever the framework is reachable, even if iCount is null and nothing is
		/// written.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetGroupCount(sbyte cType, int* iCount)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				if (iCount != null)
				{
					*iCount = AccessPtrSellazaAct7FW(objPtr).GetGroupCount(cType);
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Writes the current group index for cType; it returns true even when iGroup is null and
		/// nothing is written.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetCurrentGroupIndex(sbyte cType, int* iGroup)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				if (iGroup != null)
				{
					*iGroup = AccessPtrSellazaAct7FW(objPtr).GetCurrentGroupIndex(cType);
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Sets the group index; the framework's own result is discarded and true is returned.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetCurrentGroupIndex(sbyte cType, int iGroup)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				AccessPtrSellazaAct7FW(objPtr).SetCurrentGroupIndex(cType, iGroup);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Attaches the file szFileName under the label szDisplayName to the current cType record.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetAttachment(sbyte cType, char* szFileName, char* szDisplayName)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SetAttachment(cType, new string(szFileName), new string(szDisplayName));
			}
			return result;
		}

		/// <summary>
		/// Unlike GetFieldAsString, the buffer is not cleared when no wrapper exists; it is emptied
		/// only when the framework returns null, and that case returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetPreferenceAsString(int iSectionType, char* szPreferenceName, char* szRes, int iResLen)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				string preferenceAsString = AccessPtrSellazaAct7FW(objPtr).GetPreferenceAsString(iSectionType, new string(szPreferenceName));
				if (preferenceAsString != null)
				{
					SystemString_To_TCharArray(preferenceAsString, szRes, iResLen);
					result = true;
				}
				else if (szRes != null && iResLen > 0)
				{
					*szRes = '\0';
				}
			}
			return result;
		}

		/// <summary>
		/// Calls the framework even when iValue is null, but then returns false because the value
		/// cannot be delivered.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetPreferenceAsInt(int iSectionType, char* szPreferenceName, int* iValue)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				int preferenceAsInt = AccessPtrSellazaAct7FW(objPtr).GetPreferenceAsInt(iSectionType, new string(szPreferenceName));
				if (iValue != null)
				{
					*iValue = preferenceAsInt;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Same rule as GetPreferenceAsInt: true only when bValue is non-null and was written.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetPreferenceAsBool(int iSectionType, char* szPreferenceName, bool* bValue)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				bool preferenceAsBool = AccessPtrSellazaAct7FW(objPtr).GetPreferenceAsBool(iSectionType, new string(szPreferenceName));
				if (bValue != null)
				{
					*bValue = preferenceAsBool;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Sets a string preference in section iSectionType.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetPreferenceString(int iSectionType, char* szPreferenceName, char* szValue)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SetPreference(iSectionType, new string(szPreferenceName), new string(szValue));
			}
			return result;
		}

		/// <summary>
		/// Sets an int preference via the int overload of SetPreference.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetPreferenceInt(int iSectionType, char* szPreferenceName, int iValue)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SetPreference(iSectionType, new string(szPreferenceName), iValue);
			}
			return result;
		}

		/// <summary>
		/// Sets a bool preference via the bool overload of SetPreference.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool SetPreferenceBool(int iSectionType, char* szPreferenceName, [MarshalAs(UnmanagedType.U1)] bool bValue)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).SetPreference(iSectionType, new string(szPreferenceName), bValue);
			}
			return result;
		}

		/// <summary>
		/// Copies the activity type list into szRes; a null list empties the buffer and returns
		/// false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetActivityTypes(char* szRes, int iResLen)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				string activityTypes = AccessPtrSellazaAct7FW(objPtr).GetActivityTypes();
				if (activityTypes != null)
				{
					SystemString_To_TCharArray(activityTypes, szRes, iResLen);
					result = true;
				}
				else if (szRes != null && iResLen > 0)
				{
					*szRes = '\0';
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the number of opportunity stages; the return is true once the framework answers,
		/// even if piCount is null.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetOpportunityStageCount(int* piCount)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				int opportunityStageCount = AccessPtrSellazaAct7FW(objPtr).GetOpportunityStageCount();
				if (piCount != null)
				{
					*piCount = opportunityStageCount;
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Fetches stage iIndex into four text buffers and two ints, and treats iBufferSize as the
		/// capacity of each text buffer, so all four must hold at least that many chars.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetOpportunityStage(int iIndex, char* szID, char* szName, char* szDescription, int* piNumber, int* piProbability, char* szProcessID, int iBufferSize)
		{
			bool result = false;
			string sID = null;
			string sName = null;
			string sDescription = null;
			string sProcessID = null;
			// Outputs are reset only when iBufferSize is positive; a zero size also leaves the int
			// outputs untouched here.
			if (iBufferSize > 0)
			{
				if (szID != null)
				{
					*szID = '\0';
				}
				if (szName != null)
				{
					*szName = '\0';
				}
				if (szDescription != null)
				{
					*szDescription = '\0';
				}
				if (szProcessID != null)
				{
					*szProcessID = '\0';
				}
				if (piNumber != null)
				{
					*piNumber = 0;
				}
				if (piProbability != null)
				{
					*piProbability = 0;
				}
			}
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				// The two int outputs are filled by the framework directly through the pointers,
				// while the strings come back by ref and are copied afterwards.
				result = AccessPtrSellazaAct7FW(objPtr).GetOpportunityStage(iIndex, ref sID, ref sName, ref sDescription, piNumber, piProbability, ref sProcessID);
				// A string the framework left null turns into an empty, terminated buffer rather
				// than keeping old contents.
				SystemString_To_TCharArray(sID, szID, iBufferSize);
				SystemString_To_TCharArray(sName, szName, iBufferSize);
				SystemString_To_TCharArray(sDescription, szDescription, iBufferSize);
				SystemString_To_TCharArray(sProcessID, szProcessID, iBufferSize);
			}
			return result;
		}

		/// <summary>
		/// Writes the number of opportunity processes into *piCount when the pointer is non-null.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetOpportunityProcessCount(int* piCount)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				int opportunityProcessCount = AccessPtrSellazaAct7FW(objPtr).GetOpportunityProcessCount();
				if (piCount != null)
				{
					*piCount = opportunityProcessCount;
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Fetches process iIndex: id and name into buffers of iBufferSize chars, and status
		/// through piStatus, which the framework writes directly.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetOpportunityProcess(int iIndex, char* szID, char* szName, int* piStatus, int iBufferSize)
		{
			bool result = false;
			string sID = null;
			string sName = null;
			if (iBufferSize > 0)
			{
				if (szID != null)
				{
					*szID = '\0';
				}
				if (szName != null)
				{
					*szName = '\0';
				}
				if (piStatus != null)
				{
					*piStatus = 0;
				}
			}
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).GetOpportunityProcess(iIndex, ref sID, ref sName, piStatus);
				// Logs the index and the returned fields before copying them out, so the log shows
				// the values even if the buffers truncate them.
				SellazaLogWrite("GetOpportunityProcess(" + iIndex + ") " + sName + ", " + sName + ", " + ", " + sID);
				SystemString_To_TCharArray(sID, szID, iBufferSize);
				SystemString_To_TCharArray(sName, szName, iBufferSize);
			}
			return result;
		}

		/// <summary>
		/// Copies at most iDestLength - 1 chars and always terminates. Example: "Hello" with length
		/// 4 stores "Hel" plus a terminator; length 1 stores only the terminator.
		/// </summary>
		internal unsafe static void SystemString_To_TCharArray(string? pSource, char* szDest, int iDestLength)
		{
			// A null source still clears a usable buffer, so callers never read leftover text.
			if (pSource == null)
			{
				if (szDest != null && iDestLength > 0)
				{
					*szDest = '\0';
				}
				return;
			}
			if (szDest != null && iDestLength > 0)
			{
				*szDest = '\0';
			}
			// Nothing more is written when the destination is null or has no room.
			if (pSource == null || szDest == null || iDestLength <= 0)
			{
				return;
			}
			int iLength = pSource.Length;
			int iChar = 0;
			// With iDestLength 1 the loop is skipped and only index 0 receives the terminator.
			if (iChar < iDestLength - 1)
			{
				while (iChar < iLength)
				{
					szDest[iChar] = pSource[iChar];
					iChar++;
					// The break leaves iChar at iDestLength - 1, the last slot, which the final
					// store fills with the terminator.
					if (iChar >= iDestLength - 1)
					{
						break;
					}
				}
			}
			szDest[iChar] = '\0';
		}

		/// <summary>
		/// Records csLogLine as the last error for GetLastACTError and sets g_iExceptionType from
		/// the exception's type name: 2 to 6 for the listed framework exceptions, and 1 for any
		/// other exception or none.
		/// </summary>
		internal unsafe static void SellazaErrorLogWrite(string csLogLine, Exception? e = null)
		{
			// The earlier message buffer is freed before being replaced, so only one copy is ever
			// kept.
			if (g_tcLastError != null)
			{
				DeleteArray(g_tcLastError);
				g_tcLastError = null;
			}
			g_tcLastError = SystemString_To_TCharArray(csLogLine);
			string text = null;
			if (e != null)
			{
				text = e.GetType().FullName;
				// Uppercasing makes the name match independent of case; the constants below are
				// written in upper case to match.
				text = text.ToUpper();
				if (text.Equals("ACT.FRAMEWORK.NOTLOGGEDONEXCEPTION"))
				{
					g_iExceptionType = 2;
				}
				else if (text.Equals("ACT.FRAMEWORK.SCHEMAVERSIONMISMATCHEXCEPTION"))
				{
					g_iExceptionType = 5;
				}
				else if (text.Equals("ACT.FRAMEWORK.PERMISSIONDENIEDEXCEPTION"))
				{
					g_iExceptionType = 3;
				}
				else if (text.Equals("ACT.FRAMEWORK.INVALIDLOGONEXCEPTION"))
				{
					g_iExceptionType = 4;
				}
				else
				{
					g_iExceptionType = (text.Equals("ACT.FRAMEWORK.PADOBJECTEXCEPTION") ? 6 : 1);
				}
			}
			else
			{
				g_iExceptionType = 1;
			}
			// Lines go to the log only when an error-log path has been set and is non-empty; the
			// exception type name is written before the message.
			if (g_tcErrorLogPath != null && *g_tcErrorLogPath != '\0')
			{
				if (text != null)
				{
					SellazaLogWrite("[EXCEPTION] Exception Type: " + text);
				}
				SellazaLogWrite("[ERROR] " + csLogLine);
			}
		}

		/// <summary>
		/// Returns plain text from RTF or HTML input; null comes back as null and other text passes
		/// through unchanged.
		/// </summary>
		internal unsafe static string? StripRtfOrHtml(string sData)
		{
			if (sData == null)
			{
				return sData;
			}
			// RTF is recognised only by this prefix at the very start of the string.
			if (sData.StartsWith("{\\rtf"))
			{
				return StripRtf(sData);
			}
			// Fragments without an html tag but containing a paragraph or span tag are wrapped.
			// Example: "<p>Hi</p>" becomes "<html><p>Hi</p></html>", which then takes the HTML
			// branch.
			if (sData.IndexOf("<html", StringComparison.InvariantCultureIgnoreCase) < 0)
			{
				if (sData.IndexOf("<p>", StringComparison.InvariantCultureIgnoreCase) >= 0 || sData.IndexOf("<p ", StringComparison.InvariantCultureIgnoreCase) >= 0 || sData.IndexOf("<span", StringComparison.InvariantCultureIgnoreCase) >= 0)
				{
					sData = "<html>" + sData + "</html>";
				}
			}
			if (sData.IndexOf("<html", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				// g_bUseStripHtml2 chooses which of the two HTML strippers is used.
				if (g_bUseStripHtml2)
				{
					return StripHtml2(sData, 0);
				}
				return StripHtml(sData);
			}
			return sData;
		}

		/// <summary>
		/// Formats with a 24-hour clock and zero padding under the invariant culture, so the text
		/// does not vary with locale; StringToDateTimeArray reads the same format back.
		/// </summary>
		internal static string DateTimeToSellazaString(DateTime dt)
		{
			string format = "yyyy-MM-dd HH:mm:ss";
			return dt.ToString(format, DateTimeFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Parses a tab-separated list of dates in the DateTimeToSellazaString format; null, empty
		/// or whitespace-only input gives an empty array.
		/// </summary>
		internal static DateTime[] StringToDateTimeArray(string sDates)
		{
			sDates = sDates?.Trim();
			if (sDates == null || sDates.Equals(string.Empty) || sDates.Length == 0)
			{
				return new DateTime[0];
			}
			char c = '\t';
			string format = "yyyy-MM-dd HH:mm:ss";
			// Leading and trailing tabs are trimmed so the split does not make empty pieces at the
			// ends.
			sDates = sDates.Trim(c);
			string[] array = sDates.Split(c);
			int num = array.Length;
			DateTime[] array2 = new DateTime[num];
			for (int i = 0; i < array.Length; i++)
			{
				// Each piece must match the format exactly or ParseExact throws FormatException;
				// an empty piece between two adjacent tabs fails the same way.
				DateTime dt = DateTime.ParseExact(array[i], format, DateTimeFormatInfo.InvariantInfo);
				array2[i] = dt;
			}
			return array2;
		}

		/// <summary>
		/// Maps record type letters: A to C, C to Y, D and T both to A, and G, H, N, O to
		/// themselves; any other value, such as 'X', is returned unchanged.
		/// </summary>
		internal static sbyte ToHelperDllType(sbyte cType)
		{
			return cType switch
			{
				(sbyte)'A' => (sbyte)'C',
				(sbyte)'C' => (sbyte)'Y',
				(sbyte)'D' => (sbyte)'A',
				(sbyte)'G' => (sbyte)'G',
				(sbyte)'H' => (sbyte)'H',
				(sbyte)'N' => (sbyte)'N',
				(sbyte)'O' => (sbyte)'O',
				(sbyte)'T' => (sbyte)'A',
				_ => cType,
			};
		}

		/// <summary>
		/// Hooks OnAssemblyResolve into the current AppDomain once; the flag stops repeat calls
		/// from adding a second handler.
		/// </summary>
		internal static void InitializeAssemblyResolver()
		{
			if (!g_bInitializedAssemblyResolver)
			{
				SellazaLogWrite("InitializeAssemblyResolver()");
				AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
				g_bInitializedAssemblyResolver = true;
			}
		}

		/// <summary>
		/// Resolves only assemblies whose name contains the checked substring and returns null for
		/// every other name, which leaves those to fail as usual.
		/// </summary>
		internal static System.Reflection.Assembly? OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			System.Reflection.Assembly result = null;
			SellazaLogWrite("OnAssemblyResolve() " + args.Name);
			if (args.Name.IndexOf("SautinSoft.Document", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				// Looks first in the install folder read from a value under HKLM.
				string registryKey = GetRegistryKey(Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\ACT\\Install", "InstallPath");
				string fileName = args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll";
				string text = Path.Combine(registryKey, fileName);
				// If the file is not in the registry folder, a fixed Program Files folder is tried
				// instead; it is not checked, so LoadFrom throws there if the file is also
				// missing.
				if (!File.Exists(text))
				{
					SellazaLogWrite("Trying alternate path, DLL not at: " + text);
					registryKey = "C:\\Program Files\\ACT\\Act for Windows";
					text = Path.Combine(registryKey, fileName);
				}
				SellazaLogWrite("Attempting to resolve dll as: " + text);
				result = System.Reflection.Assembly.LoadFrom(text);
			}
			return result;
		}

		/// <summary>
		/// Starts a table query and writes its handle to *piHandle; NextTableRecord, the
		/// GetTableRecord* functions and FreeTableQuery all take that handle.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool StartTableQuery(char* szTable, char* szFieldList, char* szFilter, int* piHandle)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				// iHandle starts at 0, so a null piHandle just drops the handle, and a call with
				// no wrapper writes nothing.
				int iHandle = 0;
				result = AccessPtrSellazaAct7FW(objPtr).StartTableQuery(new string(szTable), new string(szFieldList), new string(szFilter), ref iHandle);
				if (piHandle != null)
				{
					*piHandle = iHandle;
				}
			}
			return result;
		}

		/// <summary>
		/// Advances the query iHandle to its next row and returns the framework's result.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool NextTableRecord(int iHandle)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).NextTableRecord(iHandle);
			}
			return result;
		}

		/// <summary>
		/// Writes the number of columns for query iHandle; 0 is written when the framework leaves
		/// the ref value unchanged.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetTableRecordFieldCount(int iHandle, int* piColumnCount)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				int num = 0;
				result = AccessPtrSellazaAct7FW(objPtr).GetTableRecordFieldCount(iHandle, ref num);
				if (piColumnCount != null)
				{
					*piColumnCount = num;
				}
			}
			return result;
		}

		/// <summary>
		/// Copies the name of column iColumn; a null name from the framework gives an empty buffer.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetTableRecordFieldName(int iHandle, int iColumn, char* szFieldName, int iResLen)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				string fieldData = null;
				result = AccessPtrSellazaAct7FW(objPtr).GetTableRecordFieldName(iHandle, iColumn, ref fieldData);
				if (szFieldName != null)
				{
					SystemString_To_TCharArray(fieldData, szFieldName, iResLen);
				}
			}
			return result;
		}

		/// <summary>
		/// Copies the current row's value in column iColumn as text, truncated to iResLen - 1
		/// chars.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetTableRecordValue(int iHandle, int iColumn, char* szFieldValue, int iResLen)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				string fieldData = null;
				result = AccessPtrSellazaAct7FW(objPtr).GetTableRecordValue(iHandle, iColumn, ref fieldData);
				if (szFieldValue != null)
				{
					SystemString_To_TCharArray(fieldData, szFieldValue, iResLen);
				}
			}
			return result;
		}

		/// <summary>
		/// Passes the query handle to the framework's FreeTableQuery.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool FreeTableQuery(int iHandle)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				result = AccessPtrSellazaAct7FW(objPtr).FreeTableQuery(iHandle);
			}
			return result;
		}

		/// <summary>
		/// Writes the cursor position for cType; true once the framework answers, even if
		/// piPosition is null.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool GetCurrentPosition(sbyte cType, int* piPosition)
		{
			bool result = false;
			SellazaAct7APIWrapper* objPtr = ObjAct7APIWrapper;
			if (objPtr != null && AccessPtrSellazaAct7FW(objPtr) != null)
			{
				int pos = AccessPtrSellazaAct7FW(objPtr).GetPos(cType);
				if (piPosition != null)
				{
					*piPosition = pos;
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Reads the int at byte offset 0 of the struct as a GCHandle and returns the WebBrowser it
		/// points to.
		/// </summary>
		[SecuritySafeCritical]
		internal unsafe static System.Windows.Forms.WebBrowser AccessSellazaAct7BrowserModel(SellazaAct7BrowserModel* __this)
		{
			return (System.Windows.Forms.WebBrowser)((GCHandle)new IntPtr(*(int*)__this)).Target;
		}

		/// <summary>
		/// Frees the handle and zeroes the slot, so a later read does not reuse a freed handle.
		/// </summary>
		[SecurityCritical]
		[DebuggerStepThrough]
		internal unsafe static void ReleaseSellazaAct7BrowserModel(SellazaAct7BrowserModel* __this)
		{
			((GCHandle)new IntPtr(*(int*)__this)).Free();
			*(int*)__this = 0;
		}

		/// <summary>
		/// Allocates a new GCHandle for value and stores it in the slot at offset 0; any handle
		/// already there is overwritten, not freed.
		/// </summary>
		internal unsafe static SellazaAct7BrowserModel* SetAccessSellazaAct7BrowserModel(SellazaAct7BrowserModel* __this, System.Windows.Forms.WebBrowser value)
		{
			IntPtr value2 = (IntPtr)GCHandle.Alloc(value);
			*(int*)__this = value2.ToInt32();
			return __this;
		}

		/// <summary>
		/// The framework object's GCHandle lives as an int at byte offset 4 of the wrapper struct;
		/// every wrapper call in this file goes through here.
		/// </summary>
		[SecuritySafeCritical]
		internal unsafe static SellazaAct7FW AccessPtrSellazaAct7FW(SellazaAct7APIWrapper* __this)
		{
			return (SellazaAct7FW)((GCHandle)new IntPtr(*(int*)((nint)__this + 4))).Target;
		}

		/// <summary>
		/// Frees the framework handle at offset 4 and zeroes it.
		/// </summary>
		[SecurityCritical]
		[DebuggerStepThrough]
		internal unsafe static void ReleaseSellazaAct7APIWrapper(SellazaAct7APIWrapper* __this)
		{
			((GCHandle)new IntPtr(*(int*)((nint)__this + 4))).Free();
			*(int*)((nint)__this + 4) = 0;
		}

		/// <summary>
		/// Only an all-uppercase name changes: it is lowercased, its first letter capitalised, and
		/// each letter after an underscore capitalised. Example: "ABC_DEF" becomes "Abc_Def". The
		/// input must not be null.
		/// </summary>
		internal static string? FixDisplayNameCapitalization(string sDisplayName)
		{
			if (sDisplayName.Length > 0 && sDisplayName.Equals(sDisplayName.ToUpper()))
			{
				sDisplayName = sDisplayName.ToLower();
				sDisplayName = sDisplayName.Substring(0, 1).ToUpper() + sDisplayName.Substring(1);
				string text = "_";
				SellazaLogWrite("Before fix: " + sDisplayName);
				int num = 0;
				do
				{
					// Searches from num, which already points past the last underscore handled, so
					// each underscore is visited once.
					num = sDisplayName.IndexOf('_', num);
					// Stops at the end or when an underscore is the last char. Example: "Ab_"
					// leaves the trailing underscore as it is.
					if (num < 0 || num + 1 >= sDisplayName.Length)
					{
						break;
					}
					num++;
					// Rebuilds the string with the char at num uppercased; the length does not
					// change, so num stays valid for the next search.
					sDisplayName = sDisplayName.Substring(0, num - 1) + text + sDisplayName.Substring(num, 1).ToUpper() + sDisplayName.Substring(num + 1);
				}
				while (num >= 0);
			}
			return sDisplayName;
		}
	}
#pragma warning restore IDE1006
}
