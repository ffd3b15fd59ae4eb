/*
 * Holds two families of numeric error codes together with their display text and log text. The
 * long 0x2031xxxx codes and the short codes are mixed as keys in the same two dictionaries:
 * ErrorMessageDictionary maps a code to a DisplayMessage resource string, and
 * DetailLogErrorMessageDictionary maps the same codes to fixed English text for logs. The last
 * group of small numbers is a separate set of result values and does not appear in either
 * dictionary. All members are static readonly fields, so they are set up once by the type
 * initializer in the order they are written.
 */
using System;
using System.Collections.Generic;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterResource;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    public class ErrorCode
    {
        /// <summary>
        /// These are static readonly rather than const, so they cannot be used as case labels in a
        /// switch; callers must compare them with if statements or look them up in a dictionary.
        /// </summary>
        public static readonly UInt32 BKEERR_DATAITEMSET_FAIL = 0x20310001;
        public static readonly UInt32 BKEERR_DATAITEMSET_COMERROR = 0x20310002;
        public static readonly UInt32 BKEERR_DATAITEMSET_INITERROR = 0x20310003;
        public static readonly UInt32 BKEERR_DATAITEMSET_TERMINATEERROR = 0x20310004;
        /// <summary>
        /// BKEERR_DATAITEMSET_NOT_EXIST_DB, BKEERR_DATAITEMSET_OUTSIDE_RANGE,
        /// BKEERR_DATAITEMSET_NOT_EXIST_STN and BKEERR_DATAITEMSET_TAG_NOT_EXIST have no entry in
        /// either dictionary, so the indexer throws KeyNotFoundException for them; TryGetValue
        /// returns false instead.
        /// </summary>
        public static readonly UInt32 BKEERR_DATAITEMSET_NOT_EXIST_DB = 0x20310005;
        public static readonly UInt32 BKEERR_DATAITEMSET_FCS_DOWN = 0x20310006;
        public static readonly UInt32 BKEERR_DATAITEMSET_BUS_DOWN = 0x20310007;
        public static readonly UInt32 BKEERR_DATAITEMSET_OUTSIDE_RANGE = 0x20310008;
        public static readonly UInt32 BKEERR_DATAITEMSET_NOT_EXIST_STN = 0x20310009;
        public static readonly UInt32 BKEERR_DATAITEMSET_INTERNALERROR = 0x2031000B;
        public static readonly UInt32 BKEERR_DATAITEMSET_DATATYPEERROR = 0x2031000C;
        public static readonly UInt32 BKEERR_DATAITEMSET_TAG_NOT_EXIST = 0x2031000D;

        /// <summary>
        /// These short codes share a key space with the long codes above. Any new code must differ
        /// from every existing key in both families.
        /// </summary>
        public static readonly UInt32 BKEERR_DATAITEMSET_OUTSIDE_RANGE_CODE = 0x81C1;
        public static readonly UInt32 BKEERR_DATAITEMSET_CHANGE_VALUE_FAIL_CODE = 0x8221;
        public static readonly UInt32 BKEERR_DATAITEMSET_NOT_EXIST_STN_CODE = 0x8EC6;
        public static readonly UInt32 BKEERR_DATAITEMSET_TAG_NOT_EXIST_CODE = 0x8EC5;
        public static readonly UInt32 BKEERR_DATAITEMSET_ARRAY_OUTSIDE_RANGE_CODE = 0x8E25;
        public static readonly UInt32 BKEERR_DATAITEMSET_FCS_DOWN_CODE = 0x12;
        public static readonly UInt32 BKEERR_DATAITEMSET_BUS_DOWN_CODE = 0x34;
        public static readonly UInt32 BKEERR_DATAITEMSET_FCS_DOWN_CODE2 = 0x14;
        public static readonly UInt32 BKEERR_DATAITEMSET_FCS_COM_ERROR1 = 0x32;
        public static readonly UInt32 BKEERR_DATAITEMSET_FCS_COM_ERROR2 = 0x50;

        /// <summary>
        /// Static initializers run in the order they are written, so every code field used here
        /// must be declared above this line; a field declared below would still read as 0 at this
        /// point. A repeated key makes Dictionary.Add throw during type initialization, and the
        /// whole class then fails to load with TypeInitializationException. Many communication
        /// codes, long and short, map to the same Error_DataItemSet_Com text, so the displayed
        /// message alone does not reveal which code occurred.
        /// </summary>
        public static readonly IDictionary<UInt32, String> ErrorMessageDictionary = new Dictionary<UInt32, String>()
        {
            { ErrorCode.BKEERR_DATAITEMSET_FAIL, DisplayMessage.Error_DataItemSet_Fail },
            { ErrorCode.BKEERR_DATAITEMSET_COMERROR, DisplayMessage.Error_DataItemSet_Com },
            { ErrorCode.BKEERR_DATAITEMSET_INITERROR, DisplayMessage.Error_DataItemSet_Init },
            { ErrorCode.BKEERR_DATAITEMSET_TERMINATEERROR, DisplayMessage.Error_DataItemSet_Terminate },
            
            { ErrorCode.BKEERR_DATAITEMSET_OUTSIDE_RANGE_CODE, DisplayMessage.Error_DataItemSet_Outside_Range },
            { ErrorCode.BKEERR_DATAITEMSET_NOT_EXIST_STN_CODE, DisplayMessage.Error_DataItemSet_Item_Exist },
            { ErrorCode.BKEERR_DATAITEMSET_ARRAY_OUTSIDE_RANGE_CODE, DisplayMessage.Error_DataItemSet_Array_Outside_Range },
            { ErrorCode.BKEERR_DATAITEMSET_INTERNALERROR, DisplayMessage.Error_DataItemSet_Internal },
            { ErrorCode.BKEERR_DATAITEMSET_DATATYPEERROR, DisplayMessage.Error_DataItemSet_DataType },
            { ErrorCode.BKEERR_DATAITEMSET_TAG_NOT_EXIST_CODE, DisplayMessage.Error_DataItemSet_Tag_Exist },
            { ErrorCode.BKEERR_DATAITEMSET_FCS_DOWN_CODE, DisplayMessage.Error_DataItemSet_Com },
            { ErrorCode.BKEERR_DATAITEMSET_FCS_DOWN, DisplayMessage.Error_DataItemSet_Com },
            { ErrorCode.BKEERR_DATAITEMSET_BUS_DOWN_CODE, DisplayMessage.Error_DataItemSet_Com },
            { ErrorCode.BKEERR_DATAITEMSET_BUS_DOWN, DisplayMessage.Error_DataItemSet_Com },
            { ErrorCode.BKEERR_DATAITEMSET_FCS_DOWN_CODE2, DisplayMessage.Error_DataItemSet_Com },
            { ErrorCode.BKEERR_DATAITEMSET_CHANGE_VALUE_FAIL_CODE, DisplayMessage.Error_DataItem_Change_Value_Failed },
            { ErrorCode.BKEERR_DATAITEMSET_FCS_COM_ERROR1, DisplayMessage.Error_DataItemSet_Com },
            { ErrorCode.BKEERR_DATAITEMSET_FCS_COM_ERROR2, DisplayMessage.Error_DataItemSet_Com }
        };

        /// <summary>
        /// Keeps the same 18 keys as ErrorMessageDictionary, so a code that has display text also
        /// has log text. A key added to one dictionary needs a matching entry in the other.
        /// </summary>
        public static readonly IDictionary<UInt32, String> DetailLogErrorMessageDictionary = new Dictionary<UInt32, String>()
        {
            { ErrorCode.BKEERR_DATAITEMSET_FAIL, "Fail to set parameter" },
            { ErrorCode.BKEERR_DATAITEMSET_COMERROR, "Can not communicate with FCS" },
            { ErrorCode.BKEERR_DATAITEMSET_INITERROR, "Can not communicate with FCS" },
            { ErrorCode.BKEERR_DATAITEMSET_TERMINATEERROR, "Can not communicate with FCS" },

            ///CENTUM VP Command Message
            { ErrorCode.BKEERR_DATAITEMSET_OUTSIDE_RANGE_CODE, "Invalid setting" },
            { ErrorCode.BKEERR_DATAITEMSET_NOT_EXIST_STN_CODE, "Data item does not exist" },
            { ErrorCode.BKEERR_DATAITEMSET_ARRAY_OUTSIDE_RANGE_CODE, "Data item array is outside range" },
            { ErrorCode.BKEERR_DATAITEMSET_INTERNALERROR, "Internal Error" },
            { ErrorCode.BKEERR_DATAITEMSET_DATATYPEERROR, "Data type is not supported" },
            { ErrorCode.BKEERR_DATAITEMSET_TAG_NOT_EXIST_CODE, "Tag does not exist" },
            { ErrorCode.BKEERR_DATAITEMSET_FCS_DOWN_CODE, "Can not communicate with FCS" },
            { ErrorCode.BKEERR_DATAITEMSET_FCS_DOWN, "Can not communicate with FCS" },
            { ErrorCode.BKEERR_DATAITEMSET_BUS_DOWN_CODE, "Can not communicate with FCS" },
            { ErrorCode.BKEERR_DATAITEMSET_BUS_DOWN, "Can not communicate with FCS" },
            { ErrorCode.BKEERR_DATAITEMSET_FCS_DOWN_CODE2, "Can not communicate with FCS" },
            
            { ErrorCode.BKEERR_DATAITEMSET_CHANGE_VALUE_FAIL_CODE, "Change value failed" },
            { ErrorCode.BKEERR_DATAITEMSET_FCS_COM_ERROR1, "Can not communicate with FCS" },
            { ErrorCode.BKEERR_DATAITEMSET_FCS_COM_ERROR2, "Can not communicate with FCS" },
        };

        /// <summary>
        /// This group is a separate, small set of result values that are not keys in either
        /// dictionary; looking any of them up there finds no entry.
        /// </summary>
        public static readonly UInt32 Successful = 0;
        public static readonly UInt32 Error_SystemView_Not_Start = 1;
        public static readonly UInt32 Error_Thread_Start_Failed = 2;
        public static readonly UInt32 Error_Directory_And_File = 3;
        public static readonly UInt32 Error_Security = 3;
        public static readonly UInt32 Error_Communication_AD = 4;
        public static readonly UInt32 Error_Communication_FCS = 5;
        public static readonly UInt32 Error_Other_Exception = 6;
        public static readonly UInt32 Error_Parameter = 7;
        public static readonly UInt32 Error_Unknown = 8;
        public static readonly UInt32 Error_No_Permission = 9;
    }
}
