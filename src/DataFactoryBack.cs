/*
 * Records a nurse's execution of an expanded order record, then writes its charge rows.
 * ExecExpandMeditem finds the record's pair item number and planned execution time and collects
 * every still-pending expanded item that shares both. Inside one transaction scope it updates, for
 * each of them, the expanded item, its expanded order, the parent order and the order item, and
 * then calls SaveExpandItemCharge to write charge rows. When the first matched record has usage
 * number 8001, it may also ask ExpandHelper for a follow-on expansion with the ambient transaction
 * suppressed. All methods are static and share only the Database handle passed in. GetParam
 * supplies a site setting that decides whether executing a record also stamps it as checked, while
 * AddVitalSigns and GetOrderNoByItemNo stand apart from that flow.
 */
using IL.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using IxviTra.Adapter.ReceiveToSIModel;
using SI.Common;
using SI.Common.Expand;
namespace IxviTra.Adapter.BizComponent.RAS
{
    /// <summary>
    /// 护士执行信息采集数据层
    /// </summary>
    class DataFactoryBack
    {
        /// <summary>
        /// 执行展开记录
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="model"></param>
        public static void ExecExpandMeditem(Database ctx, ExecDTO model)
        {
            string sql = string.Empty;

            // The first query resolves the incoming record (model.MepID) to its pair item number
            // and its expanded order's planned execution time. Those two values are the key that
            // groups the records executed together below.
            sql =
                @"SELECT  i.PairItemNo,o.PreExecTime 
                    FROM HealthCare.dbo.MedExpanItem i 
                    INNER JOIN HealthCare.dbo.MedExpanOrder o ON o.RecordId = i.RecordId
                    WHERE i.RecordId=@RecordId";
            // The record id is bound as a parameter, and this query runs before any transaction
            // scope is opened.
            DbCommand dbCmd = ctx.GetSqlStringCommand(sql);
            SqlDataAccess.DBAddInParameter(ctx, dbCmd, "@RecordId", DbType.String, model.MepID);

            DataSet ds = SqlDataAccess.DBExecuteDataSet(ctx, dbCmd);

            // Rows[0] is read without a row-count check, so a MepID with no matching row throws
            // before anything is written.
            DataTable dt = ds.Tables[0];
            // Both values are turned into trimmed strings by StrHelepr.Obj2StrTrim. The next query
            // then compares PreExecTime against that text form.
            string pairItemNo = StrHelepr.Obj2StrTrim(dt.Rows[0]["PairItemNo"]);
            string preExecTime = StrHelepr.Obj2StrTrim(dt.Rows[0]["PreExecTime"]);

            // This selects the whole batch: every expanded item with the same pair item and the
            // same planned time whose ExecStatus is still 0. If the incoming record has not been
            // executed yet, it is part of this set.
            sql =
                @"SELECT  i.*
                    FROM HealthCare.dbo.MedExpanItem i 
                    INNER JOIN HealthCare.dbo.MedExpanOrder o ON o.RecordId = i.RecordId 
                    WHERE i.PairItemNo='{0}' AND o.PreExecTime='{1}' AND i.ExecStatus=0";
            // The values are embedded as text literals. Single quotes are doubled so that a quote
            // inside a value stays inside the literal, so A'B becomes A''B.
            sql = string.Format(sql, pairItemNo.Replace("'", "''"), preExecTime.Replace("'", "''"));

            // This opens an ambient transaction with a five-minute timeout, and Required joins a
            // scope the caller may already hold. The status updates and charge inserts below are
            // kept only if Complete is reached, so an exception from any record in the loop
            // discards the writes for the whole batch.
            using (TransactionScope tran = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 5, 0)))
            {
                // The pending-row query runs inside the scope, so reading ExecStatus=0 shares the
                // transaction with the updates that follow.
                List<MedExpanItemEntity> eliList = SqlDataAccess.DBExecuteSqlStringAccessor<MedExpanItemEntity>(ctx, sql).ToList();
                // When no matching record is still pending, nothing is written and the empty scope
                // is completed.
                if (eliList.Any())
                {
                    // The per-record order matters. The expanded item is updated first because
                    // SaveExpandItemCharge later reads its ExecuteTime through
                    // GetPtDataByRecordId, so each charge row picks up the time just written.
                    foreach (var eli in eliList)
                    {
                        ExecMedExpanItem(ctx, model, eli.RecordId); //更改MedExpanItem
                        ExecMedExpanOrder(ctx, model, eli.RecordId);//更改MedExpanOrder
                        // ExecMedOrder only touches orders whose ExecUser is still null. When
                        // several records of one batch belong to the same order, only the first
                        // call stamps it.
                        ExecMedOrder(ctx, model, eli.OrderNo);//更改MedOrder
                        ExecMedItem(ctx, model, eli.ItemNo);//更改MedItem
                        // SaveExpandItemCharge opens its own default scope, which joins this one,
                        // so its Complete does not commit on its own. Its charge rows still depend
                        // on tran.Complete.
                        SaveExpandItemCharge(ctx, model, StrHelepr.Obj2StrTrim(eli.RecordId));
                    }

                    // Only the first record's usage number decides whether a follow-on expansion
                    // is considered, and it is compared as the text "8001".
                    if (eliList[0].UsageNo == "8001")
                    {
                        // This gathers the order item's numbers, usage, order type, visit type and
                        // chemo flag for the batch's records. It joins order item, order, visit
                        // and expanded order/item, with the status and treatment-time filter in
                        // the WHERE clause, and {0} is replaced by the quoted record id list.
                        sql = @"SELECT  i.ItemNo ,
                                        i.PairItemNo ,
                                        i.UsageNo ,
                                        i.Usage ,
                                        i.OrderNo ,
                                        i.OrderType ,
                                        v.VisitType ,
                                        i.IsChemo
                                FROM    HealthCare.dbo.MedItem i
                                        INNER JOIN HealthCare.dbo.MedOrder o ON o.OrderNo = i.OrderNo
                                        INNER JOIN HealthCare.dbo.VisitRecord v ON v.VisitNo = o.VisitNo
                                        INNER JOIN HealthCare.dbo.MedExpanOrder eo ON eo.OrderNo = o.OrderNo
                                        INNER JOIN HealthCare.dbo.MedExpanItem ei ON ei.RecordId = eo.RecordId
                                WHERE   ( i.OrderStatus != 16
                                          OR ( i.OrderStatus = 15
                                               AND i.TreatTime > GETDATE()
                                             )
                                        )
                                        AND ei.RecordId IN ({0})
                                --不是已取消,停止时间大于当前时间";
                        // RecordId values are ints, so each one is wrapped in quotes as text. For
                        // records 101, 102 and 103, the joined list below is '101','102','103',
                        // giving IN ('101','102','103').
                        var recordIdsWrapQuote = eliList.Select(n => string.Format("'{0}'", n.RecordId)).ToList();//将select的值用''包装
                        var recordIds = string.Join(",", recordIdsWrapQuote);//值之间用,号相连
                        sql = string.Format(sql, recordIds);
                        DbCommand itemDataDbcmd = SqlDataAccess.DBGetSqlStringCommand(ctx, sql);
                        DataSet itemDataDs = SqlDataAccess.DBExecuteDataSet(ctx, itemDataDbcmd);
                        // If the query returns nothing (no table or no rows), no follow-on
                        // expansion is attempted and execution goes on to Complete.
                        if (itemDataDs != null && itemDataDs.Tables.Count > 0
                            && itemDataDs.Tables[0].Rows.Count > 0)//查询出来的数据不为空
                        {
                            // Suppress clears the ambient transaction for this block, so
                            // connections opened inside it do not enlist in tran. An exception
                            // thrown here still propagates out of both scopes, and tran.Complete
                            // is then never called.
                            using (var newTran = new TransactionScope(TransactionScopeOption.Suppress))
                            {
                                // Only the first returned row is used, even when the IN list
                                // matched several order items.
                                DataRow dr = itemDataDs.Tables[0].Rows[0];
                                string itemNo = StrHelepr.Obj2StrTrim(dr["ItemNo"]);//医嘱词条号
                                string pairItemNo1 = StrHelepr.Obj2StrTrim(dr["PairItemNo"]);//配对词条号
                                // The helper is called only when ItemNo and PairItemNo are both
                                // non-blank and equal, meaning the item is its own pair item. In
                                // every other case the block is skipped silently.
                                if (!String.IsNullOrWhiteSpace(itemNo)
                                    && !String.IsNullOrWhiteSpace(pairItemNo1) //医嘱词条号 与配对词条号 不相同说明是续算
                                    && itemNo == pairItemNo1)
                                {
                                    var helper = new ExpandHelper();
                                    var orderType = StrHelepr.Obj2StrTrim(dr["OrderType"]);
                                    var orderNo = StrHelepr.Obj2StrTrim(dr["OrderNo"]);
                                    // Every expansion call here requests an execution quantity of
                                    // exactly 1.
                                    var execQty = 1;//执行量
                                    // This placeholder result is always replaced by one of the
                                    // four branches below before it is checked.
                                    DataResult result = new DataResult();
                                    // Branch choice: OrderType other than "2" goes to
                                    // ExpandDisposeCxByOrder. OrderType "2" with VisitType "04"
                                    // goes to ExpandEmgDrugCxByOrder. OrderType "2" with another
                                    // visit type and IsChemo "1" goes to ExpandInChemoCxByOrder,
                                    // and anything else goes to ExpandInCxByOrder. Comparisons are
                                    // exact on trimmed strings, so any other value falls through
                                    // to the later branch.
                                    if (orderType != "2")
                                    {
                                        result = helper.ExpandDisposeCxByOrder(orderNo, execQty);//创建处置出项展开
                                    }
                                    else
                                    {
                                        var visitType = StrHelepr.Obj2StrTrim(dr["VisitType"]);

                                        if (visitType == "04")
                                        {
                                            result = helper.ExpandEmgDrugCxByOrder(orderNo, execQty);//创建急诊药品出项展开
                                        }
                                        else
                                        {
                                            var isChemo = StrHelepr.Obj2StrTrim(dr["IsChemo"]);//是否化疗药，1是
                                            if (isChemo == "1")
                                            {
                                                result = helper.ExpandInChemoCxByOrder(orderNo, execQty);//创建化疗药品出项展开
                                            }
                                            else
                                            {
                                                result = helper.ExpandInCxByOrder(orderNo, execQty);//创建药品出项展开
                                            }
                                        }
                                    }

                                    // A failed expansion throws with the helper's error message.
                                    // Because tran is then left without Complete, the status and
                                    // charge writes made for the whole batch are discarded too.
                                    if (!result.Success)
                                    {
                                        throw new Exception("插入展开记录失败:" + result.ErrorMsg);
                                    }
                                } //if
                            }//using
                        }
                    }//if
                }//if
                // This is reached only when nothing above threw. Disposing the scope without this
                // call rolls back every write made inside it.
                tran.Complete(); //事务提交
            }//using
        }
        /// <summary>
        /// 更改医嘱排队的展开记录状态
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="model"></param>
        /// <param name="recordId"></param>
        private static void ExecMedExpanItem(Database ctx, ExecDTO model, int recordId)
        {
            // {0} is filled in before the command is built, either with the check columns or with
            // nothing. It sits between Mark and UpdateUser in the SET list, so any inserted text
            // must end with a comma to keep the statement valid.
            string esql = @"
                    UPDATE  HealthCare.dbo.MedExpanItem --WITH (ROWLOCK)
                    SET     StatusChangeUser = @StatusChangeUser , --医嘱状态改变人
                            StatusChangeTime = GETDATE() ,--医嘱状态改变时间
                            ExecStatus = @ExecStatus ,
                            Mark='Z',
                            {0}
                            --医嘱状态 0 已展开 1  已执行  2 取消执行（执行过程中出现CheckTime中存在的原因取消执行)  
							--3 挂起（医生停止后，护士未确认医嘱停止时，计划执行时间大于停止时间的展开记录 设置成挂起）
							--9 已删除（执行记录删除，使用场景，医生停止医嘱后，计划执行时
                            UpdateUser = @UpdateUser ,--最后修改人员
                            UpdateTime = GETDATE() ,--最后修改时间
                            ExecuteUserId1 = @ExecuteUserId1 ,--执行人工号1
                            ExecuteUserName1 = @ExecuteUserName1 ,--执行人姓名1
                            ExecuteUserId2 = @ExecuteUserId2 ,--执行人工号2
                            ExecuteUserName2 = @ExecuteUserName2,--执行人姓名2
			                ExecuteTime=@ExecuteTime,--执行时间
                            ExecTagId=@ExecTagId,--执行失败原因Id
                            ExecTagName=@ExecTagName,--执行失败原因 
                            ExecQty=@ExecQty  --执行量 
                    WHERE   RecordId =  @RecordId
                    ";
            // The model's status is normalized to a trimmed string so it can be compared with the
            // literal "1" below.
            var status = StrHelepr.Obj2StrTrim(model.ExecStatus);

            // This reads the site parameter for site "0000". Only the exact value "1" adds the
            // check columns, so an empty result (which GetParam also returns after an error)
            // leaves them out.
            var isCheckMedExpanItem = GetParam(ctx, "公用_展开记录是否需要核对", "0000");

            if (isCheckMedExpanItem == "1")
            {
                // When checking is enabled, the executing user is recorded as checker. CheckUser
                // reuses the existing @ExecuteUserId1 parameter, so no extra parameter is needed.
                esql = string.Format(esql, "CheckStatus=1,CheckUser=@ExecuteUserId1,CheckTime=GETDATE(),");
            }
            else
            {
                esql = string.Format(esql, "");
            }
            var edbCmd = SqlDataAccess.DBGetSqlStringCommand(ctx, esql);
            // StatusChangeUser, UpdateUser and ExecuteUserId1 are all taken from the same
            // model.ExecuteUserId1.
            SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@StatusChangeUser", DbType.String, model.ExecuteUserId1);
            SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@UpdateUser", DbType.String, model.ExecuteUserId1);
            SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecuteUserId1", DbType.String, model.ExecuteUserId1);
            SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecuteUserName1", DbType.String, model.ExecuteUserName1);
            SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecuteUserId2", DbType.String, model.ExecuteUserId2);
            SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecuteUserName2", DbType.String, model.ExecuteUserName2);
            SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecuteTime", DbType.DateTime, model.ExecuteTime);
            // Only "1" counts as success: it is written as the status and both failure-tag columns
            // are set to NULL. Any other status, including blank, is stored as 2 together with the
            // model's failure tag id and name.
            if (status.Equals("1"))//执行成功
            {
                SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecStatus", DbType.String, status);
                SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecTagId", DbType.String, DBNull.Value);
                SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecTagName", DbType.String, DBNull.Value);
            }
            else//执行失败
            {
                SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecStatus", DbType.String, "2");
                SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecTagId", DbType.String, model.ExecTagId);
                SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecTagName", DbType.String, model.ExecTagName);
            }

            // The execution quantity is bound as a string, whatever the column's type.
            SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@ExecQty", DbType.String, model.ExecQty);
            SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@InvNo", DbType.String, model.ExecLoc);
            SqlDataAccess.DBAddInParameter(ctx, edbCmd, "@RecordId", DbType.String, recordId);
            SqlDataAccess.DBExecuteNonQuery(ctx, edbCmd);
        }
        /// <summary>
        /// 更改更改医嘱排队展开主表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="model"></param>
        /// <param name="recordId"></param>
        private static void ExecMedExpanOrder(Database ctx, ExecDTO model, int recordId)
        {
            // This stamps the expanded order with the updating user, the model's execution time
            // and the execution location. ExecLocName is resolved on the server by GetDepartName
            // from the same @ExecLoc value, so one parameter feeds both columns.
            string eosql = @"
                       UPDATE   HealthCare.dbo.MedExpanOrder  --WITH (ROWLOCK)
                                SET  
                                UpdateUser = @UpdateUser ,--最后修改人员
                                UpdateTime = GETDATE() ,--最后修改时间
                                ExecTime=@ExecTime, 
                                ExecLoc=@ExecLoc,
                                ExecLocName=HealthCare.dbo.GetDepartName(@ExecLoc)
                                WHERE RecordId=@RecordId
                        ";
            DbCommand eosdbcmd = SqlDataAccess.GetSqlStringCommand(ctx, eosql);
            SqlDataAccess.AddInParameter(ctx, eosdbcmd, "@UpdateUser", DbType.String, model.ExecuteUserId1);
            // ExecTime here comes from model.ExecuteTime, not from server time as in ExecMedOrder.
            SqlDataAccess.AddInParameter(ctx, eosdbcmd, "@ExecTime", DbType.DateTime, model.ExecuteTime);
            SqlDataAccess.AddInParameter(ctx, eosdbcmd, "@ExecLoc", DbType.String, model.ExecLoc);
            SqlDataAccess.AddInParameter(ctx, eosdbcmd, "@RecordId", DbType.String, recordId);
            SqlDataAccess.ExecuteNonQuery(ctx, eosdbcmd);
        }
        /// <summary>
        /// 更改医嘱排队对应的医嘱状态
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="model"></param>
        /// <param name="orderNo"></param>
        private static void ExecMedOrder(Database ctx, ExecDTO model, string orderNo)
        {
            // The ExecUser IS NULL condition makes this a first-execution stamp. Once an order has
            // an executor, later calls for the same OrderNo update no rows, and ExecTime uses the
            // server clock rather than the model's time.
            string odsql = @"
                       UPDATE   HealthCare.dbo.MedOrder  --WITH (ROWLOCK)
                                SET ExecUser=@ExecUser,
                                UpdateUser = @UpdateUser ,--最后修改人员
                                UpdateTime = GETDATE() ,--最后修改时间
                                ExecTime=GETDATE(), 
                                ExecLoc=@ExecLoc
                                WHERE OrderNo=@OrderNo
                                and ExecUser is null
                        ";
            DbCommand ododbcmd = SqlDataAccess.GetSqlStringCommand(ctx, odsql);
            SqlDataAccess.AddInParameter(ctx, ododbcmd, "@UpdateUser", DbType.String, model.ExecuteUserId1);
            SqlDataAccess.AddInParameter(ctx, ododbcmd, "@ExecUser", DbType.String, model.ExecuteUserId1);
            SqlDataAccess.AddInParameter(ctx, ododbcmd, "@ExecLoc", DbType.String, model.ExecLoc);
            SqlDataAccess.AddInParameter(ctx, ododbcmd, "@OrderNo", DbType.String, orderNo);
            SqlDataAccess.ExecuteNonQuery(ctx, ododbcmd);
        }
        /// <summary>
        /// 根据医嘱词条号执行成功，更改医嘱状态
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="model"></param>
        /// <param name="itemNo"></param>
        private static void ExecMedItem(Database ctx, ExecDTO model, string itemNo)
        {
            // This updates every MedItem row with the given ItemNo. The status pair chosen below
            // depends on the model's execution result.
            string sql = @"
                        UPDATE   HealthCare.dbo.MedItem
                                 SET OrderStatus=@OrderStatus
                                 ,TreatStatus=@TreatStatus
                                 ,UpdateUser = @UpdateUser
                                 ,UpdateTime = GETDATE()
                                 ,StatusChangeUser=@StatusChangeUser
                                 ,StatusChangeTime=GETDATE()
                                 WHERE ItemNo=@ItemNo 
                        ";
            DbCommand dbcmd = SqlDataAccess.GetSqlStringCommand(ctx, sql);
            // The success test matches ExecMedExpanItem: only a trimmed "1" counts as executed.
            var status = StrHelepr.Obj2StrTrim(model.ExecStatus);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@StatusChangeUser", DbType.String, model.ExecuteUserId1);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@UpdateUser", DbType.String, model.ExecuteUserId1);
            // Success writes OrderStatus 13 with TreatStatus Y, and any other status writes
            // OrderStatus 18 with TreatStatus 12. These literals must stay in step with the
            // ExecStatus values written to MedExpanItem.
            if (status.Equals("1"))
            {
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@OrderStatus", DbType.String, "13");
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@TreatStatus", DbType.String, "Y");
            }
            else
            {
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@OrderStatus", DbType.String, "18");
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@TreatStatus", DbType.String, "12");
            }
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemNo", DbType.String, itemNo);
            SqlDataAccess.ExecuteNonQuery(ctx, dbcmd);
        }
        /// <summary>
        /// 根据词条号 查询医嘱号
        /// </summary>
        /// <param name="itemNo"></param>
        /// <returns></returns>
        internal static string GetOrderNoByItemNo(Database ctx, string itemNo)
        {
            // ExecuteScalar takes the first column of the first row, so only one OrderNo comes
            // back even if several rows share the ItemNo. When no row matches, its null result is
            // passed to Obj2StrTrim.
            var sql = "SELECT OrderNo FROM HealthCare.dbo.MedItem WHERE ItemNo=@ItemNo";
            DbCommand dbcmd = SqlDataAccess.GetSqlStringCommand(ctx, sql);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemNo", DbType.String, itemNo);
            return StrHelepr.Obj2StrTrim(SqlDataAccess.ExecuteScalar(ctx, dbcmd));
        }
        /// <summary>
        /// 插入生命体征表
        /// </summary>
        /// <param name="model"></param>
        internal static void AddVitalSigns(Database ctx, VitalSignsEntity model)
        {
            // This inserts one vital-signs row. VitalSignsID is drawn from the Seq_VitalSigns_ID
            // sequence on the server, so the caller supplies no id and this method does not return
            // the one assigned.
            string sql = @"INSERT   HealthCare.dbo.VitalSigns
                                ( VitalSignsID ,
                                  VisitNo ,
                                  Type ,
                                  takeDateTime ,
                                  takeTimePoint ,
                                  ChartNo ,
                                  InfantFlag ,
                                  DepartNo ,
                                  DivNo ,
                                  BedNo ,
                                  TemperatureType ,
                                  Temperature ,
                                  TempAfterCooling ,
                                  Pulse ,
                                  Respiration ,
                                  TempMax ,
                                  TempMaxAfterCooling ,
                                  HeartRate ,
                                  Event ,
                                  EventRemark ,
                                  Urine ,
                                  Stool ,
                                  Systolic ,
                                  Diastolic , 
                                  Input ,
                                  Output ,
                                  Weight ,
                                  Height , 
                                  PtName ,
                                  UpdateUserId ,
                                  UpdateDate ,
                                  CurrentDivNo ,
                                  CurrentDepartNo ,
                                  CurrentBedNo
                                )
                        VALUES  ( NEXT VALUE FOR HealthCare.dbo.Seq_VitalSigns_ID , -- VitalSignsID - varchar(10)
                                  @VisitNo ,
                                  @Type ,
                                  @takeDateTime ,
                                  @takeTimePoint ,
                                  @ChartNo ,
                                  @InfantFlag ,
                                  @DepartNo ,
                                  @DivNo ,
                                  @BedNo ,
                                  @TemperatureType ,
                                  @Temperature ,
                                  @TempAfterCooling ,
                                  @Pulse ,
                                  @Respiration ,
                                  @TempMax ,
                                  @TempMaxAfterCooling ,
                                  @HeartRate ,
                                  @Event ,
                                  @EventRemark ,
                                  @Urine ,
                                  @Stool ,
                                  @Systolic ,
                                  @Diastolic , 
                                  @Input ,
                                  @Output ,
                                  @Weight ,
                                  @Height , 
                                  @PtName ,
                                  @UpdateUserId ,
                                  @UpdateDate ,
                                  @CurrentDivNo ,
                                  @CurrentDepartNo ,
                                  @CurrentBedNo
                                )";
            // Parameters are added by bare name without the @ prefix. The SQL binds each @name in
            // its VALUES list to the parameter of the same name, and every value except
            // takeDateTime is typed as String.
            DbCommand dbcmd = SqlDataAccess.GetSqlStringCommand(ctx, sql);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "VisitNo", DbType.String, model.VisitNo);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Type", DbType.String, model.Type);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "takeDateTime", DbType.DateTime, model.takeDateTime);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "takeTimePoint", DbType.String, model.takeTimePoint);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "ChartNo", DbType.String, model.ChartNo);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "InfantFlag", DbType.String, model.InfantFlag);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "DepartNo", DbType.String, model.DepartNo);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "DivNo", DbType.String, model.DivNo);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "BedNo", DbType.String, model.BedNo);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "TemperatureType", DbType.String, model.TemperatureType);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Temperature", DbType.String, model.Temperature);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "TempAfterCooling", DbType.String, model.TempAfterCooling);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Pulse", DbType.String, model.Pulse);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Respiration", DbType.String, model.Respiration);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "TempMax", DbType.String, model.TempMax);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "TempMaxAfterCooling", DbType.String, model.TempMaxAfterCooling);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "HeartRate", DbType.String, model.HeartRate);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Event", DbType.String, model.Event);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "EventRemark", DbType.String, model.EventRemark);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Urine", DbType.String, model.Urine);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Stool", DbType.String, model.Stool);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Systolic", DbType.String, model.Systolic);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Diastolic", DbType.String, model.Diastolic);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Systolic2", DbType.String, model.Systolic2);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Diastolic2", DbType.String, model.Diastolic2);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Systolic3", DbType.String, model.Systolic3);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Diastolic3", DbType.String, model.Diastolic3);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Systolic4", DbType.String, model.Systolic4);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Diastolic4", DbType.String, model.Diastolic4);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Input", DbType.String, model.Input);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Output", DbType.String, model.Output);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Weight", DbType.String, model.Weight);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Height", DbType.String, model.Height);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "HospitalizationDays", DbType.String, model.HospitalizationDays);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "OperationDays", DbType.String, model.OperationDays);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "OtherName", DbType.String, model.OtherName);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Other", DbType.String, model.Other);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "OtherName2", DbType.String, model.OtherName2);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "OtherName4", DbType.String, model.OtherName4);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Other4", DbType.String, model.Other4);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Other2", DbType.String, model.Other2);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "OtherName3", DbType.String, model.OtherName3);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "Other3", DbType.String, model.Other3);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "PtName", DbType.String, model.PtName);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "UpdateUserId", DbType.String, model.UpdateUserId);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "UpdateDate", DbType.String, model.UpdateDate);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "CurrentDivNo", DbType.String, model.CurrentDivNo);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "CurrentDepartNo", DbType.String, model.CurrentDepartNo);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "CurrentBedNo", DbType.String, model.CurrentBedNo);
            SqlDataAccess.ExecuteNonQuery(ctx, dbcmd);
        }

        /// <summary>
        /// Writes one MedItemExpandChange row per distinct fee item code for an expanded record.
        /// Each row pairs the order item's charge from V_In_OrderCharge with the record's material
        /// charge from V_In_ExpandOrderCharge that has the same FeeItemCode. A code found on only
        /// one side still gets a row, with the other side's columns blank. It always returns true,
        /// and failures surface only as exceptions.
        /// </summary>
        public static bool SaveExpandItemCharge(Database ctx, ExecDTO model, string recordId)
        {
            //计费数据基础数据
            DataTable ptdataTable = GetPtDataByRecordId(ctx, recordId);

            // A record with no inpatient row aborts with ArgumentNullException. When called from
            // ExecExpandMeditem, this rolls back the whole batch.
            if (ptdataTable == null || ptdataTable.Rows.Count <= 0)
            {
                throw new ArgumentNullException("保存住院执行费用，未查询到病人信息");
            }

            DataRow ptRow = ptdataTable.Rows[0];
            // The order item number from the patient row drives the order-charge lookup, while the
            // material lookup uses recordId directly.
            string itemNo = StrHelepr.Obj2StrTrim(ptRow["ItemNo"]);

            DataTable medItemChargeList = GetMedItemCharge(ctx, itemNo);

            DataTable medMaterials = GetMedMaterial(ctx, recordId);

            // This list holds the codes already written and is shared by both loops, so each
            // FeeItemCode yields at most one row. For example, order charges A and B with
            // materials B and C give three rows: A with no material, B with both sides, and C with
            // no order charge. When a list holds a code twice, only its first row is used.
            IList<string> itemCodeList = new List<string>();

            List<DataRow> medItemChargeRows = medItemChargeList.Rows.Cast<DataRow>().ToList();
            List<DataRow> expandItemChargeRows = medMaterials.Rows.Cast<DataRow>().ToList();

            // This default scope is Required. Inside ExecExpandMeditem it joins the outer
            // transaction. Called on its own, it makes the charge inserts all-or-nothing.
            using (var transaction = new TransactionScope())
            {
                foreach (DataRow row in medItemChargeRows)
                {
                    var itemChargeRow = row;
                    var itemChargeCode = StrHelepr.Obj2StrTrim(itemChargeRow["FeeItemCode"]);
                    if (!itemCodeList.Contains(itemChargeCode))
                    {
                        itemCodeList.Add(itemChargeCode);
                        // FirstOrDefault gives null when the record has no material with this
                        // code, and the insert then writes blank material columns.
                        var expandItemChargeRow = expandItemChargeRows.FirstOrDefault(n => itemChargeCode == StrHelepr.Obj2StrTrim(n["FeeItemCode"]));
                        AddMedItemExpandItemCharge(ctx, ptRow, itemChargeRow, expandItemChargeRow, model.ExecuteUserId1);
                    }
                }

                // The second pass covers material codes that have no order charge. Every
                // order-charge code was added to the list in the first pass, so rows written here
                // always carry blank order-charge columns.
                foreach (DataRow expandItemChargeRow in expandItemChargeRows)
                {
                    var itemChargeCode = StrHelepr.Obj2StrTrim(expandItemChargeRow["FeeItemCode"]);
                    if (!itemCodeList.Contains(itemChargeCode))
                    {
                        itemCodeList.Add(itemChargeCode);
                        var itemChargeRow = medItemChargeRows.FirstOrDefault(n => itemChargeCode == StrHelepr.Obj2StrTrim(n["FeeItemCode"]));//临嘱项目
                        AddMedItemExpandItemCharge(ctx, ptRow, itemChargeRow, expandItemChargeRow, model.ExecuteUserId1);
                    }
                }

                transaction.Complete();
            }

            return true;
        }


        /// <summary>
        /// Inserts one charge row. From SaveExpandItemCharge, at least one of itemChargeRow and
        /// expandItemChargeRow is always non-null: the first loop passes an order charge and the
        /// second a material. ChargeID comes from a server sequence, IsMakeup is fixed at 0 and
        /// UpdateTime is server time.
        /// </summary>
        private static bool AddMedItemExpandItemCharge(Database ctx, DataRow ptRow, DataRow itemChargeRow, DataRow expandItemChargeRow, String empNo)
        {
            string sql = @"
                         INSERT HealthCare.dbo.MedItemExpandChange
                                 ( ChargeID,RecordId ,
                                   PreExecTime ,
                                   ExecTime ,
                                   ItemNo ,
                                   OrderNo ,
                                   ChartNo ,
                                   PtName ,
                                   Ward ,
                                   DivNo ,
                                   DivName ,
                                   DepartNo ,
                                   DepartName ,
                                   BedNo ,
                                   RoomBed ,
                                   ItemChargeId ,
                                   ItemChargeCode ,
                                   ItemChargeName ,
                                   ItemChargeNum ,
                                   ItemChargeIsSelf ,
                                   ExpandItemChargeID ,
                                   ExpandItemChargeCode ,
                                   ExpandItemChargeName ,
                                   ExpandItemNum ,
                                   ExpandItemIsSelf ,
                                   IsMakeup ,
                                   ItemCode,
                                   ItemName,
                                   UpdateUser ,VisitNo,IsDrug,
                                   UpdateTime
                                 )
                         VALUES  (  (NEXT VALUE FOR HealthCare.dbo.Seq_MedItemExpandCharge_ChargeID) ,@RecordId ,
                                    @PreExecTime ,
                                    @ExecTime ,
                                    @ItemNo ,
                                    @OrderNo ,
                                    @ChartNo ,
                                    @PtName ,
                                    @Ward ,
                                    @DivNo ,
                                    @DivName ,
                                    @DepartNo ,
                                    @DepartName ,
                                    @BedNo ,
                                    @RoomBed ,
                                    @ItemChargeId ,
                                    @ItemChargeCode ,
                                    @ItemChargeName ,
                                    @ItemChargeNum ,
                                    @ItemChargeIsSelf ,
                                    @ExpandItemChargeID ,
                                    @ExpandItemChargeCode ,
                                    @ExpandItemChargeName ,
                                    @ExpandItemNum ,
                                    @ExpandItemIsSelf ,
                                    0 ,
                                    @ItemCode,
                                    @ItemName,
                                    @UpdateUser ,@VisitNo,@IsDrug,
                                    GETDATE()  -- UpdateTime - datetime
                                 )";

            DbCommand dbcmd = SqlDataAccess.GetSqlStringCommand(ctx, sql);
            // The record, patient and location columns all come from ptRow. ExecTime is the
            // expanded item's ExecuteTime as it stands after ExecMedExpanItem has run.
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@RecordId", DbType.AnsiString, ptRow["RecordId"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@PreExecTime", DbType.DateTime, ptRow["PreExecTime"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExecTime", DbType.DateTime, ptRow["ExecuteTime"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemNo", DbType.AnsiString, ptRow["ItemNo"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@OrderNo", DbType.AnsiString, ptRow["OrderNo"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@ChartNo", DbType.AnsiString, ptRow["ChartNo"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@PtName", DbType.AnsiString, ptRow["PtName"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@Ward", DbType.AnsiString, ptRow["Ward"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@DivNo", DbType.AnsiString, ptRow["DivNo"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@DivName", DbType.AnsiString, ptRow["DivName"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@DepartNo", DbType.AnsiString, ptRow["DepartNo"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@DepartName", DbType.AnsiString, ptRow["DepartName"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@BedNo", DbType.AnsiString, ptRow["BedNo"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@RoomBed", DbType.AnsiString, ptRow["RoomBed"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemCode", DbType.AnsiString, ptRow["ItemCode"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemName", DbType.AnsiString, ptRow["ItemName"]);


            // When one side is missing, its id, code, name and self-pay flag are written as empty
            // strings and its quantity as NULL.
            if (itemChargeRow != null)
            {
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemChargeId", DbType.AnsiString, itemChargeRow["ChargeID"]);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemChargeCode", DbType.AnsiString, itemChargeRow["FeeItemCode"]);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemChargeName", DbType.AnsiString, itemChargeRow["FeeItemName"]);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemChargeNum", DbType.Decimal, itemChargeRow["number"]);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemChargeIsSelf", DbType.AnsiString, itemChargeRow["IsSelf"]);
            }
            else
            {
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemChargeId", DbType.AnsiString, "");
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemChargeCode", DbType.AnsiString, "");
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemChargeName", DbType.AnsiString, "");
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemChargeNum", DbType.Decimal, DBNull.Value);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemChargeIsSelf", DbType.AnsiString, "");
            }
            if (expandItemChargeRow != null)
            {
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExpandItemChargeID", DbType.AnsiString, expandItemChargeRow["ChargeId"]);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExpandItemChargeCode", DbType.AnsiString, expandItemChargeRow["FeeItemCode"]);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExpandItemChargeName", DbType.AnsiString, expandItemChargeRow["FeeItemName"]);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExpandItemNum", DbType.Decimal, expandItemChargeRow["number"]);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExpandItemIsSelf", DbType.AnsiString, expandItemChargeRow["IsSelf"]);
            }
            else
            {
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExpandItemChargeID", DbType.AnsiString, "");
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExpandItemChargeCode", DbType.AnsiString, "");
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExpandItemChargeName", DbType.AnsiString, "");
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExpandItemNum", DbType.AnsiString, DBNull.Value);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ExpandItemIsSelf", DbType.AnsiString, "");
            }
            // VisitNo and the drug flag come from the material row when there is one, otherwise
            // from ptRow. Both queries select OrderType from MedExpanItem, and IsDrug is true only
            // when it trims to "2", the same value that selects drug expansion in
            // ExecExpandMeditem.
            DataRow visitRow = expandItemChargeRow ?? ptRow;
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@UpdateUser", DbType.AnsiString, empNo);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@VisitNo", DbType.AnsiString, visitRow["VisitNo"]);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@IsDrug", DbType.Boolean, StrHelepr.Obj2StrTrim(visitRow["OrderType"]) == "2");
            SqlDataAccess.ExecuteNonQuery(ctx, dbcmd);
            return true;
        }
        private static DataTable GetPtDataByRecordId(Database ctx, string recordId)
        {
            // This joins the inpatient view to the expanded order by VisitNo and to the expanded
            // item by RecordId, and keeps at most one row. If the visit is absent from
            // V_Select_InPatient, the table comes back empty and SaveExpandItemCharge throws.
            string sql =
                @"SELECT  top 1
                                i.PtName ,
                                i.DivNo ,
                                i.DivName ,
                                i.Ward ,
                                i.DepartNo ,
                                i.DepartName ,
                                i.VisitNo ,
                                i.ChartNo ,
		                        i.BedNo,
		                        i.RoomBed,
                                eo.OrderNo ,
                                ei.ItemNo ,
                                eo.PreExecTime ,
                                ei.ExecuteTime,
                                ei.ItemCode,
		                        ei.ItemName,ei.OrderType,
                                ei.RecordId
                        FROM    HealthCare.dbo.V_Select_InPatient i
                                JOIN HealthCare.dbo.MedExpanOrder eo ON eo.VisitNo = i.VisitNo
                                JOIN HealthCare.dbo.MedExpanItem ei ON ei.RecordId = eo.RecordId
                        WHERE   ei.RecordId=@RecordId
                        ";

            DbCommand dbcmd = SqlDataAccess.GetSqlStringCommand(ctx, sql);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@RecordId", DbType.AnsiString, recordId);
            // DataTable.Load reads the whole result and takes its columns from the reader, so the
            // column names match the SELECT list used by AddMedItemExpandItemCharge.
            DataTable dt = new DataTable();
            dt.Load(SqlDataAccess.ExecuteReader(ctx, dbcmd));
            return dt;
        }
        private static DataTable GetMedItemCharge(Database ctx, string itemNo)
        {
            // Order-item charges are selected by ItemNo. Rows with IsDel 0 or NULL both count as
            // live, so only rows flagged as deleted are excluded.
            string sql = @"SELECT * FROM HealthCare.dbo.V_In_OrderCharge WHERE ItemNo=@ItemNo and (IsDel=0 OR IsDel IS NULL)";
            DbCommand dbcmd = SqlDataAccess.GetSqlStringCommand(ctx, sql);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@ItemNo", DbType.AnsiString, itemNo);
            DataTable dt = new DataTable();
            dt.Load(SqlDataAccess.ExecuteReader(ctx, dbcmd));
            return dt;
        }
        public static DataTable GetMedMaterial(Database ctx, string recordId)
        {
            // Every material charge row of the record is returned. It carries a computed Money
            // column (StandardPrice times number, e.g. 2.5 × 4 = 10) and the expanded item's
            // OrderType, which the insert reads for its drug flag.
            var sql = @"SELECT  i.*,StandardPrice*number  [Money],ei.OrderType  FROM HealthCare.dbo.V_In_ExpandOrderCharge i JOIN HealthCare.dbo.MedExpanItem ei ON ei.RecordId=i.RecordId WHERE   i.RecordId=@RecordId ";

            DbCommand dbcmd = SqlDataAccess.GetSqlStringCommand(ctx, sql);
            SqlDataAccess.AddInParameter(ctx, dbcmd, "@RecordId", DbType.AnsiString, recordId);
            DataTable dt = new DataTable();
            dt.Load(SqlDataAccess.ExecuteReader(ctx, dbcmd));
            return dt;
        }
        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="ctx"></param>
        /// <param name="siteno"></param>
        /// <returns></returns>
        protected static string GetParam(Database ctx, string key, string siteno)
        {
            // Any exception is logged with the key, message and stack trace and becomes an empty
            // string. Callers therefore see an unset parameter rather than an error, and
            // ExecMedExpanItem then leaves out the check columns.
            try
            {
                // Only rows with IsDel = 0 are considered. ExecuteScalar returns the first column
                // of the first row, so one value comes back even if the site has several rows for
                // the key.
                string sql = @"SELECT ParamValue FROM  HealthCare.dbo.SiteParamCtrl WHERE SiteNo=@SiteNo AND ParamID=@ParamID AND IsDel=0";
                var dbcmd = SqlDataAccess.GetSqlStringCommand(ctx, sql);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@SiteNo", DbType.String, siteno);
                SqlDataAccess.AddInParameter(ctx, dbcmd, "@ParamID", DbType.String, key);
                var ret = SqlDataAccess.ExecuteScalar(ctx, dbcmd);
                return StrHelepr.Obj2StrTrim(ret);
            }
            catch (Exception exp)
            {
                LogHelper.LogError(string.Format("获取参数错误:{0}  {1}\r\n{2}", key, exp.Message, exp.StackTrace), LogCatagories.Parameter);
                return String.Empty;
            }
        }
    }
}
