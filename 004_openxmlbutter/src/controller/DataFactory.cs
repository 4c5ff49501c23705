using System;
using System.Collections.Generic;

using Db4objects.Db4o;
using Db4objects.Db4o.Constraints;
using Db4objects.Db4o.Config;

using openxml.butter.definition;

using StudioLib;

namespace openxml.butter.controller
{
    /// <summary>
    /// Singleton gérant les différents acccès aux données
    /// </summary>
    public sealed class DataFactory
    {
        private static DataFactory instance = new DataFactory();

        public static DataFactory Instance
        {
            get
            {
                return instance;
            }
        }

        private DataFactory()
        {
            this._basicConfiguration = this.getBasicConfiguration();
        }

		#region Configuration

        private IConfiguration _basicConfiguration = null;
     

        public IConfiguration getBasicConfiguration()
        {
            IConfiguration c = Db4oFactory.NewConfiguration();

            //Contrainte sur le code des templates document
            c.ObjectClass(typeof(DocumentTemplate))
                .ObjectField("code").Indexed(true);
            c.Add(new UniqueFieldValueConstraint(typeof(DocumentTemplate), "code"));

            //Contrainte sur le code des templates data
            c.ObjectClass(typeof(DataTemplate))
                .ObjectField("code").Indexed(true);
            c.Add(new UniqueFieldValueConstraint(typeof(DataTemplate), "code"));


            return c;
        }

        #endregion

        #region creation

        public DataItem createDataItem(IObjectContainer db,
            string code, string description, string exemple,
            string dataTemplateCode)
        {
            try
            {
                DataTemplate dt = this.get<DataTemplate>(db, dataTemplateCode);
                if (dt == null)
                    throw new Exception("Le modèle de données '" +
                        dataTemplateCode +
                        "' n'existe pas!");
                DataItem item = this.getDataItem(db,dataTemplateCode,code);
                if (item != null)
                    throw new Exception("Le Data Item '" + code
                        +"' existe déjà au sein du Data Template '"
                        +dataTemplateCode+"'");

            
                item = new DataItem(code, description, exemple);
                item.DataTemplate = dt;
                item.Uid = Guid.NewGuid().ToString();
                db.Store(item);
                return item;
            }
            catch (Exception e)
            {
                Console.WriteLine("Pb lors de la création du Data Item: {0} ", e.Message);
                throw e;
            }
        }

        /// <summary>
        /// On ne peut pas avoir deux documents avec le même code.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public DocumentTemplate createDocumentTemplate(IObjectContainer db, string code,string description)
        {
            try
            {
                DocumentTemplate dc = this.get<DocumentTemplate>(db,code);
                if (dc != null)
                    throw new Exception("Le DocumentTemplate '" + code + "' existe déjà : "
						+ dc.Description);

                dc = DocumentTemplate.CreateTemplate(code, description);

                db.Store(dc);
                return dc;
            }
            catch (Exception e)
            {
                StudioTrace.WriteLine("Pb lors de la création du DocumentTemplate: " + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// On ne peut pas avoir deux documents avec le même code (pour un type).
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public T createTemplate<T>(IObjectContainer db, string code, string description)
            where T : AbstractTemplateDefinition, new()
        {
            try
            {

                T dc = this.get<T>(db, code);
                if (dc != null)
                    throw new Exception("Le Template '" + code + "' existe déjà : " + dc.Description);

                dc = new T();
                dc.Code = code;
                dc.Description = description;

                db.Store(dc);
                return dc;
            }
            catch (Exception e)
            {
                Console.WriteLine("Pb lors de la création du Template: {0} ", e.Message);
                throw (e);
            }
        }
    



        /// <summary>
        /// Permet d'associer un control d'un document avec une donnée
        /// </summary>
        /// <param name="db"></param>
        /// <param name="documentTemplateCode"></param>
        /// <param name="controlId"></param>
        /// <param name="itemUid"></param>
        /// <returns></returns>
        public DataControlAssociation associateControlToData(IObjectContainer db, string documentTemplateCode, string controlId, string itemUid)
        {
            try
            {
                //Existent-ils?
                DocumentTemplate dt = this.get<DocumentTemplate>(db, documentTemplateCode);
                string message;
                if (dt == null)
                {
                    message = "Le DocumentTemplate '" + documentTemplateCode + "' n'existe pas";
                    throw new Exception(message);
                }

                DataItem item = this.getDataItem(db, itemUid);
				
				if (item == null){
                    
                    
                    //On cherche pour belle et bien un uid
                    message = "Le DataItem '" +
                        itemUid + "' n'existe pas";
                    throw new Exception(message);
                }

                //On vérifie que l'association n'existe pas déjà
                DataControlAssociation dcaSearch = new DataControlAssociation(dt, controlId,item);
                IObjectSet res = db.QueryByExample(dcaSearch);

                if (res.Count > 0)
                {
                    message = "L'association document-control/dataitem existe déjà";
                    throw new Exception(message);
                }


                db.Store(dcaSearch);

                return dcaSearch;

            }
            catch (Exception e)
            {
                string message = "Erreur lors de l'association d'un control à une donnée:" + e.Message;
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Permet d'associer un DocumentTemplate à un DataTemplate
        /// </summary>
        /// <param name="db"></param>
        /// <param name="documentTemplateCode"></param>
        /// <param name="dataTemplateCode"></param>
        /// <returns></returns>
        public DocumentDataMember associateTemplate(IObjectContainer db, string documentTemplateCode, string dataTemplateCode)
        {
            try
            {

                //Existent-ils?
                DocumentTemplate dt = this.get<DocumentTemplate>(db, documentTemplateCode);
                string message;
                if (dt == null)
                {
                    message = "Le DocumentTemplate '" + documentTemplateCode + "' n'existe pas";
                    throw new Exception(message);
                }

                DataTemplate t = this.get<DataTemplate>(db, dataTemplateCode);
                if (t == null)
                {
                    message = "Le DataTemplate '" + dataTemplateCode + "' n'existe pas ";
                    throw new Exception(message);
                }   

                DocumentDataMember denew = new DocumentDataMember(dt,t);
                // verifier que les templates donne et datatemplate n'est pas deja associé
                IObjectSet res = db.QueryByExample(denew);

                if (res.Count > 0)
                {
                    message = "Les Modèle de document et de donées sont déjà associés";
                    throw new Exception(message);
                }

                res = null;

                db.Store(denew);

                return denew;

            }
            catch (Exception e)
            {
                string message = "Erreur lors de l'association de modèles de document et de données:" + e.Message;
                throw new Exception(message);
            }
        }




        #endregion

        #region Data Template

        /// <summary>
        /// Correspond à un chargement tel qu'il est dans la base 
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public DataTemplate loadDataTemplate(IObjectContainer db,string code)
        {
            try
            {
                
                DataTemplate dt = this.get<DataTemplate>(db, code);

                if (dt == null)
                    return null;

                

                return dt;
            }
            catch (Exception e)
            {
                string message = "Pb lors du chargement complet du DataTemplate '" +code+"' : "+e.Message;
                throw new Exception(message);
            }
        }

        #endregion

        #region récupération

        /// <summary>
        /// Rappatrie les asssociations d'un document.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public List<DataControlAssociation> getDocumentAssociations(IObjectContainer db, string code)
        {
            //On vérifie que le document existe
            DocumentTemplate dt = this.get<DocumentTemplate>(db, code);
            string message;
            if (dt == null)
            {
                message = "Le document '" + code + "' n'existe pas ";
                throw new Exception(message);
            }

            //On prépare la requête
            DataControlAssociation dca = new DataControlAssociation();
            dca.DocumentTemplate = dt;

            IObjectSet res = db.QueryByExample(dca);
            List<DataControlAssociation> list = new List<DataControlAssociation>();
            foreach (DataControlAssociation item in res)
            {
                list.Add(item);
            }

            return list;
        }


        /// <summary>
        /// Recherche des DataTemplates associées à un document.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code">le code du document dont on cherche les data templates</param>
        /// <returns></returns>
        public List<DataTemplate> getDocumentDataTemplates(IObjectContainer db, string code) 
        {
            StudioTrace.WriteLine("getDocumentDataTemplates:debut appel");
            //On vérifie que le document existe
            DocumentTemplate dt = this.get<DocumentTemplate>(db, code);
            string message;
            if (dt == null)
            {
                message = "Le document '" + code + "' n'existe pas ";
                throw new Exception(message);
            }
            dt = null;
            StudioTrace.WriteLine("getDocumentDataTemplates:doc trouvé");

            //On prépare la requête
            DocumentTemplate document = new DocumentTemplate();
            document.Code = code;
            DocumentDataMember di = new DocumentDataMember(document, null);
            IObjectSet res = db.QueryByExample(di);
            List<DataTemplate> list = new List<DataTemplate>();
            foreach (DocumentDataMember item in res)
            {
                list.Add(item.DataTemplate);
            }
            StudioTrace.WriteLine("getDocumentDataTemplates:fin");
            return list;
        }

        /// <summary>
        /// Recherche des data items d'un template
        /// </summary>
        /// <param name="db"></param>
        /// <param name="parentCode">Le code du data template ciblé</param>
        /// <returns></returns>
        public List<DataItem> getDataTemplateItems(IObjectContainer db, string parentCode)
        {
            List<DataItem> list = new List<DataItem>();
            //On prépare la requête
            DataItem di = new DataItem();
            DataTemplate dt = new DataTemplate(parentCode,null);
            di.DataTemplate = dt ;
            IObjectSet res = db.QueryByExample(di);
            
            if (res.Count == 0)
                    return list;

            foreach (DataItem item in res)
            {
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Recherche d'un dataItem
        /// </summary>
        /// <param name="db"></param>
        /// <param name="parentCode"></param>
        /// <param name="itemCode"></param>
        /// <returns></returns>
        public DataItem getDataItem(IObjectContainer db, string parentCode, string itemCode)
        {
            //On prépare la requête
            DataItem di = new DataItem(itemCode, null, null);
            DataTemplate dt = new DataTemplate(parentCode, null);
            di.DataTemplate = dt;

            IObjectSet res = db.QueryByExample(di);

            if (res.Count == 0)
            {
                return null;
            }
            else
            {
                return (DataItem)res[0];

            }
        }

        /// <summary>
        /// Recherche un data item par sa clef unique interne
        /// </summary>
        /// <param name="db"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        public DataItem getDataItem(IObjectContainer db, string uid)
        {

            //On prépare la requête
            DataItem di = new DataItem();

            di.Uid = uid;

            IObjectSet res = db.QueryByExample(di);

            if (res.Count == 0)
            {
                return null;
            }
            else
                return (DataItem)res[0];
        }


        /// <summary>
        /// Permet de récupérer une définition héritant de AbstractTemplate
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public T get<T>(IObjectContainer db, string code) where  T : AbstractTemplateDefinition, new()
        {
            T dt = new T();
            dt.Code = code;
           

            IObjectSet res = db.QueryByExample(dt);

            if (res.Count == 0)
            {
                return null;
            }
            else
            {
                if (res.Count > 1)
                    throw new Exception("Plusieurs définitions répondent aux critères");

                return (T)res[0];
            }
        }


        /// <summary>
        /// Récupère la liste des  templates héritant de AbstractTemplate
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="db"></param>
        /// <returns></returns>
        public List<T> get<T>(IObjectContainer db) where T : AbstractTemplateDefinition, new()
        {
            T dt = new T();
            IObjectSet res = db.QueryByExample(dt);
            List<T> list = new List<T>();
            foreach (T item in res) {
                list.Add(item);
            }
            res = null;
            return list;
        }        
        #endregion

        #region Save

        /// <summary>
        /// Le template a une BinaryContent non null
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tpl"></param>
        /// <returns></returns>
        public bool updateDocumentTemplate(IObjectContainer db, DocumentTemplate tpl)
        {
            try
            {
                // on récupère la length du tableau en BinaryContent
                int len = tpl.BinaryContent.Length;
                StudioTrace.WriteLine("taille du modele saved:" + len);
                // si la length du tableau est 0 alors on est en présence d'un template contenant pas de fichier svg donc on save pas
                if (len != 0)
                {
                    db.Store(tpl);
                    StudioTrace.WriteLine("saved");
                }
                else
                {
                    StudioTrace.WriteLine("Flux vide, pas de svg");
                    return false;
                }
						
            }
            catch (System.Exception e)
            {
                String msg = "Impossible de sauver le modèle , " + e.Message;

                StudioTrace.WriteLine(msg);
                throw new Exception(msg);
            }

            return true; // on retourne true pour signaler que tout c'est bien passé
        }
        #endregion	 
    }
}
