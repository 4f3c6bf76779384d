using System;
using System.ServiceModel;

namespace KGnTipccBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKGnTipccWCF", SessionMode = SessionMode.Required)]
    public interface IKGnTipccWCF
    {
        [OperationContract(Action = "http://kactus/IKGnTipccWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKGnTipccWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(Object[]))]
        Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData);

        [OperationContract(Action = "http://kactus/IKGnTipccWCF/AS_GetRecords", ReplyAction = "http://kactus/IKGnTipccWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(Object[]))]
        Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object[] Params, ref Object OwnerData);

        [ServiceKnownType(typeof(Object[]))]
        [OperationContract(Action = "http://kactus/IKGnTipccWCF/AS_DataRequest", ReplyAction = "http://kactus/IKGnTipccWCF/AS_DataRequestResponse")]
        Object AS_DataRequest(string ProviderName, Object[] Data);

        [OperationContract(Action = "http://kactus/IKGnTipccWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKGnTipccWCF/AS_GetProviderNamesResponse")]
        Object AS_GetProviderNames();

        [OperationContract(Action = "http://kactus/IKGnTipccWCF/AS_GetParams", ReplyAction = "http://kactus/IKGnTipccWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(Object[]))]
        Object AS_GetParams(string ProviderName, ref Object OwnerData);

        [OperationContract(Action = "http://kactus/IKGnTipccWCF/AS_RowRequest", ReplyAction = "http://kactus/IKGnTipccWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(Object[]))]
        Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData);

        [ServiceKnownType(typeof(Object[]))]
        [OperationContract(Action = "http://kactus/IKGnTipccWCF/AS_Execute", ReplyAction = "http://kactus/IKGnTipccWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData);

        [ServiceKnownType(typeof(Object[]))]
        [OperationContract(Action = "http://kactus/IKGnTipccWCF/ProgramLogin", ReplyAction = "http://kactus/IKGnTipccWCF/ProgramLoginResponse")]
        int ProgramLogin(Object[] pDataIN, out Object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKGnTipccWCF/Generic", ReplyAction = "http://kactus/IKGnTipccWCF/GenericResponse")]
        [ServiceKnownType(typeof(Object[]))]
        int Generic(Object[] pDataIN, out Object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKGnTipccWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKGnTipccWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKGnTipccWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKGnTipccWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(Action = "http://kactus/IKGnTipccWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKGnTipccWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(Object[]))]
        void BuscarPathProgramaArreglo(Object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object[] pDataOUT);

        [ServiceKnownType(typeof(Object[]))]
        [OperationContract(Action = "http://kactus/IKGnTipccWCF/GenerarRMT", ReplyAction = "http://kactus/IKGnTipccWCF/GenerarRMTResponse")]
        int GenerarRMT(Object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKGnTipccWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKGnTipccWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(Object[]))]
        void AsignaEmpresa(Object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKGnTipccWCF/EjecutarSQL", ReplyAction = "http://kactus/IKGnTipccWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(Object[]))]
        int EjecutarSQL(Object[] pDataIN, out Object[] pDataOUT, out String pStError);
    }
}
