namespace KBpGapLiBD.ServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKBpGapLiWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKBpGapLiWCF {
        
        /// <summary>
        /// Actualiza objeto.
        /// </summary>
        /// <param name="ProviderName">Nombre del objeto</param>
        /// <param name="Delta">Datos a ingresar</param>
        /// <param name="MaxErrors">Limitador</param>
        /// <param name="ErrorCount">Número de errores</param>
        /// <param name="OwnerData">Padre</param>
        /// <returns>Retorna el resultado de la actualización</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKBpGapLiWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Obtiene datos
        /// </summary>
        /// <param name="ProviderName">Nombre del Objeto</param>
        /// <param name="Count">Número total</param>
        /// <param name="RecsOut">Número salidas</param>
        /// <param name="Options">Opciones</param>
        /// <param name="CommandText">Texto a comandar</param>
        /// <param name="Params">Parámetros</param>
        /// <param name="OwnerData">Padre</param>
        /// <returns>Retorna datos de la consulta</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/AS_GetRecords", ReplyAction="http://kactus/IKBpGapLiWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Solicita provisión de datos
        /// </summary>
        /// <param name="ProviderName">Nombre del objeto</param>
        /// <param name="Data">Datos de salida</param>
        /// <returns>Retorna datos</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/AS_DataRequest", ReplyAction="http://kactus/IKBpGapLiWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Obtiene nombre de los proveedores
        /// </summary>
        /// <returns>Retorna la lista de nombres de proveedores</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKBpGapLiWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        /// <summary>
        /// Obtiene Parámetros
        /// </summary>
        /// <param name="ProviderName">Nombre del proveedor</param>
        /// <param name="OwnerData">Información de el padre</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/AS_GetParams", ReplyAction="http://kactus/IKBpGapLiWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        /// <summary>
        /// Solicita Row
        /// </summary>
        /// <param name="ProviderName">Nombre del Proveedor</param>
        /// <param name="Row">Consulta</param>
        /// <param name="RequestType">Tipo</param>
        /// <param name="OwnerData">Padre</param>
        /// <returns>Retorna Información</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/AS_RowRequest", ReplyAction="http://kactus/IKBpGapLiWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// Ejecuta orden
        /// </summary>
        /// <param name="ProviderName">Nombre de proveedor</param>
        /// <param name="CommandText">Comando</param>
        /// <param name="Params">Parámetros</param>
        /// <param name="OwnerData">Padre</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/AS_Execute", ReplyAction="http://kactus/IKBpGapLiWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Solicita loguear a los usuarios
        /// </summary>
        /// <param name="pDataIN">Datos de Entrada</param>
        /// <param name="pDataOUT">Datos de Salida</param>
        /// <param name="pStError">Error</param>
        /// <returns>Retorna el resultado del ingreso</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/ProgramLogin", ReplyAction="http://kactus/IKBpGapLiWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// Ejecuta tareas gerericas
        /// </summary>
        /// <param name="pDataIN">Entrada Datos</param>
        /// <param name="pDataOUT">Salida de datos</param>
        /// <returns>Retorna datos de servidor</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/Generic", ReplyAction="http://kactus/IKBpGapLiWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Busca fecha en servidor.
        /// </summary>
        /// <returns>Retorna fecha</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKBpGapLiWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        /// <summary>
        /// Manda update.
        /// </summary>
        /// <param name="pStCodProg">Código de programa a actualizar</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/ActualizarSalidas", ReplyAction="http://kactus/IKBpGapLiWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// Busca path de programa
        /// </summary>
        /// <param name="pArrPrograma">Arreglo de programa</param>
        /// <param name="pStParams">Parámetros</param>
        /// <param name="pStTipUsua">Tipo usuario</param>
        /// <param name="pStCodUsua">Código usuario</param>
        /// <param name="pDataOUT">Datos salida</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKBpGapLiWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        /// <summary>
        /// Genera .rmt
        /// </summary>
        /// <param name="pDataIN">Arreglo de salida</param>
        /// <returns>Retorna número de registros afectados</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/GenerarRMT", ReplyAction="http://kactus/IKBpGapLiWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        /// <summary>
        /// Busca la empresa a trabajar
        /// </summary>
        /// <param name="pDataIN">Información</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/AsignaEmpresa", ReplyAction="http://kactus/IKBpGapLiWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Ejecuta SQL
        /// </summary>
        /// <param name="pDataIN">Datos de Entrada</param>
        /// <param name="pDataOUT">Datos de Salida</param>
        /// <param name="pStError">Error</param>
        /// <returns>Retorna numero en la fila</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpGapLiWCF/EjecutarSQL", ReplyAction="http://kactus/IKBpGapLiWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
