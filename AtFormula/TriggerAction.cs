/*
 * Backs one trigger-to-action link in a layout editor by wrapping an AtHandler and keeping its
 * triggers, listeners, inputs and service name in step with the chosen trigger widget, event,
 * service, target widget and action. The constructor reads the handler's first trigger and first
 * listener to restore those choices from the current layout. It then builds the candidate lists
 * and wires the reactive subscriptions. Setters write to the handler directly, and observers of
 * TriggerWidget, TargetWidget and Action cascade further choices: a new trigger clears the target,
 * service, inputs and listeners, and a new action picks a service and rebuilds inputs. Widget id
 * changes, deletions and type changes arrive as interactions and either retarget stored ids or
 * clear the selection, and every subscription is owned by CompositeDisposable along with the
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using AtFormula.Interactions;
using AtFormula.Metadata;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Helpers;

namespace AtFormula
{
    /// <summary>
    /// トリガー設定の情報を管理するクラス
    /// </summary>
    public class TriggerAction : AtFormulaBase
    {
        #region 内部変数 / コンストラクタ

        /// <summary>
        /// Trigger情報
        /// </summary>
        private AtHandler _handler;
        private AtWidget _triggerWidget;                //トリガー(呼出)側ウィジェット
        private WidgetEvent _event;                     //トリガー側イベント
        private ServiceInfo _service;                   //サービス
        private AtWidget _targetWidget;                 //ターゲット(受)側ウィジェット
        private WidgetAction _action;                   //ターゲット側メソッド
        /// <summary>
        /// Written only by the CanSetReverseTriggerAction setter; that property's getter computes
        /// its value from the relation list instead.
        /// </summary>
        private bool _canSetReverseTriggerAction;

        //フィルタ列選択
        private List<AtWidget.Column> _filterColumns;   //TargetWidgetが持つカラム情報(プロパティフォーカス値がリストの場合はリスト)       
        private AtWidget.Column _singleColumn;          //フィルタ列選択用
        //フィルタ文字列入力
        private string _propertyKey;                    //UI入力と紐付いたプロパティキー
        /// <summary>
        /// Restored from the first element of the listener's filterKey array for
        /// CSVTable-to-CSVTable changeFilter links, and written back to filterKey as a plain string
        /// by the TargetPropertyKey setter.
        /// </summary>
        private string _targetPropertyKey;              //UI入力と紐付いたプロパティキー

        /// <summary>
        /// Exposes the wrapped handler so other TriggerAction instances can inspect its triggers,
        /// listeners and service name, as CanSetReverseTriggerAction does.
        /// </summary>
        public AtHandler Handler => _handler;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="handler">対応するTrigger情報</param>
        public TriggerAction(AtHandler handler)
        {
            _handler = handler;
            // The handler is registered for disposal with this object, so disposing the
            // TriggerAction also disposes the handler.
            CompositeDisposable.Add(_handler);

            //TriggerとListenerを見て、TriggerWidget、Event、TargetWidget、Actionをひとまず埋める。

            var layout = AtFormula.Instance.Layout;
            // Only the first trigger is read. The event is matched by name among the trigger
            // widget's events, so an unknown widget id or event name leaves these fields null.
            if (_handler.Triggers.Any())
            {
                var trigger = _handler.Triggers.FirstOrDefault();
                // Fields are assigned directly rather than through the properties, because the
                // setters clear and rebuild the handler's triggers, listeners and inputs and would
                // discard the stored configuration being restored.
                _triggerWidget = layout.FindWidgetById(trigger?.WidgetId);
                _event = _triggerWidget?.Option.Info.Events.FirstOrDefault(x => x.Name == trigger?.Event);
            }

            //Serviceを取得
            _service = Services.FirstOrDefault(x => x.Name == _handler.ServiceName);

            if (_handler.Listeners.Any())
            {
                var listener = _handler.Listeners.FirstOrDefault();
                _targetWidget = layout.FindWidgetById(listener?.WidgetId);
                // Several PMITable actions may share a method name, so the action is also matched
                // by a filterKey argument. Its input type follows the trigger: a TextFilter
                // trigger means user-entered text, and any other trigger means a property-focus
                // value.
                if (_targetWidget.DisplayType == WidgetType.PMITable)
                {
                    //PMITable表示UIのActionであるため、引数はフィルタとする
                    var inputType = _triggerWidget.DisplayType == WidgetType.TextFilter
                        ? InputType.UserInput : InputType.PropertyFocus; //True=Userinput, False=PropertyFocus

                    _action = _targetWidget?.Option.Info.Actions.FirstOrDefault(x =>
                        x.Name == listener?.Method && x.Args.Any(y => y.Name == "filterKey" && y.InputType == inputType));
                }
                else
                {
                    _action = _targetWidget?.Option.Info.Actions.FirstOrDefault(x => x.Name == listener?.Method);
                }

                //変更フィルタのcomboプロパティは、filterkeyの初期値のため、取得しておく
                if (IsTriggerTargetActionCombo(WidgetType.CSVTable, WidgetType.CSVTable, "changeFilter"))
                {
                    // The first element is taken only when the restored action has a filterKey
                    // argument and the stored value is a string array. A plain string or an empty
                    // array leaves _targetPropertyKey null.
                    if (Action?.Args.Count(x => x.Name == "filterKey") > 0)
                    {
                        //filterkeyは文字列もしくは、配列(一個しか値が入っていない前提)
                        if (listener?.Arguments["filterKey"] is string[] filterkeys)
                        {
                            if (filterkeys.Length > 0) _targetPropertyKey = filterkeys.FirstOrDefault();
                        }
                    }
                }
            }

            // Trigger candidates are widgets with an id, an option and at least one event, as
            // decided by TriggerWidgetFilter.
            TriggerWidgetCandidates = AtFormula.Instance.Layout.Widgets.ToFilteredReadOnlyObservableCollection(TriggerWidgetFilter);

            // Each layout widget is wrapped in a TargetCandidateEvaluator tied to this instance,
            // and the wrappers are filtered by IsCandidate. The wrapper collection is disposed
            // with this object.
            TargetWidgetCandidates = AtFormula.Instance.Layout.Widgets
                .ToReadOnlyReactiveCollection(x => new TargetCandidateEvaluator(this, x), Scheduler.CurrentThread, true).AddTo(CompositeDisposable)
                .ToFilteredReadOnlyObservableCollection(x => x.IsCandidate);

            //Model3D表示用Widgetの取得
            Model3dWidgetCandidates = AtFormula.Instance.Layout.Widgets.ToFilteredReadOnlyObservableCollection(x => x.Id != null && x.DisplayType == WidgetType.Model3D);

            //ViewCarousel表示用Widgetの取得
            ViewCarouselWidgetCandidates = AtFormula.Instance.Layout.Widgets.ToFilteredReadOnlyObservableCollection(x => x.Id != null && x.DisplayType == WidgetType.ViewCarousel);

            //FilterColumns用の初期値設定
            _filterColumns = GetFilterColumn();
            // Starts as the first stored filter column, or null when no column matched or filter
            // columns do not apply.
            _singleColumn = FilterColumns?.FirstOrDefault();

            //Outputを見て、PropertyKey、TargetPropertyKeyを埋める
            _propertyKey = GetPropertyKey();

            // Subscriptions are set up last. Those created with false as ObserveProperty's second
            // argument skip the current value, so the restored selection is not reset during
            // construction.
            SubscribePropertyChanged();
            SubscribeInteractions();
        }

        /// <summary>
        /// プロパティ操作の監視オブジェクトを設定し、登録する
        /// </summary>
        private void SubscribePropertyChanged()
        {
            //トリガー側Widget更新イベント
            this.ObserveProperty(x => TriggerWidget, false)
                .Subscribe(x =>
                {
                    // A new trigger widget gets its first event and resets everything downstream.
                    // Because these go through the setters, the event's trigger is rebuilt,
                    // clearing TargetWidget sets Action to null, and Service writes its fallback
                    // name, all before inputs and listeners are cleared.
                    Event = x?.Option.Info.Events.FirstOrDefault();
                    TargetWidget = null; //トリガーウィジェットが変わった場合は、自動でターゲットウィジェットを無効にする
                    Service = null;
                    _handler.Inputs.Clear();
                    _handler.Listeners.Clear();
                })
                .AddTo(CompositeDisposable);

            this.ObserveProperty(x => TargetWidget, false)
                .Subscribe(x =>
                {
                    if (_handler?.Listeners.Count > 0)
                    {
                        // When the listener already points at a widget and the new target has a
                        // different id, the id is rewritten in place instead of discarding the
                        // listener. This keeps the method and arguments across reselection; a
                        // listener without a widget id is left untouched.
                        if (x?.Id != _handler?.Listeners[0]?.WidgetId)
                        {
                            //Tid2243-ターゲットウィジェットをもう一度選択したらイベントが消える問題の対応
                            //新しいWidgetを同じターゲットIDから生成した場合は、ここをスルー
                            if (_handler?.Listeners[0]?.WidgetId != null) _handler.Listeners[0].WidgetId = x?.Id;
                        }
                    }

                    // The action comes from fixed display-type pairs: BoMTable to
                    // UserAttributeTable takes the target's first action, CSVTable to Model3D
                    // takes changeView, and CSVTable to CSVTable takes changeFilter.
                    if (IsWdgtDispType(TriggerWidget, WidgetType.BoMTable) && IsWdgtDispType(x, WidgetType.UserAttributeTable))
                    {
                        Action = x?.Option.Info.Actions.FirstOrDefault();
                    }
                    else if (IsWdgtDispType(TriggerWidget, WidgetType.CSVTable) && IsWdgtDispType(x, WidgetType.Model3D))
                    {
                        Action = x?.Option.Info.Actions.FirstOrDefault(y => y.Name == "changeView");
                    }
                    else if (IsWdgtDispType(TriggerWidget, WidgetType.CSVTable) && IsWdgtDispType(x, WidgetType.CSVTable))
                    {
                        Action = x?.Option.Info.Actions.FirstOrDefault(y => y.Name == "changeFilter");
                    }
                    else
                    {
                        //イベント引数の型と一致する引数を持つアクションを選択する
                        Action = x?.Option.Info.Actions.FirstOrDefault(y => y.Args.Any(z => z.ValueType == Event?.EventArg?.Type));
                    }
                })
                .AddTo(CompositeDisposable);

            // This runs after the Action setter has rebuilt listeners and inputs. For BoMTable to
            // UserAttributeTable with updateData, it selects getObjectValue, constructs an extra
            // input naming the target's data model and the action's first argument, and copies the
            // trigger's data source to the target.
            this.ObserveProperty(x => Action, false).Subscribe(x =>
                {
                    if (IsTriggerTargetActionCombo(WidgetType.BoMTable, WidgetType.UserAttributeTable, "updateData", x))
                    {
                        Service = GetService("getObjectValue"); //詳細標準仕様：Update Data時は、 get object value
                        new AtHandler.Input(_handler)
                        {
                            DataModelId = TargetWidget?.DataModelId, //プロパティ値はターゲットウィジェットをそのまま使用する
                            Property = x.Args.FirstOrDefault()?.Name
                        };
                        TargetWidget.Option.DataSource = TriggerWidget?.Option.DataSource; //データソースもBoMTableからとってくる。
                    }
                    else if (IsTriggerTargetActionCombo(WidgetType.CSVTable, WidgetType.Model3D, "changeView", x))
                    {
                        // changeView replaces all inputs. Service is set first so its setter runs
                        // before two inputs are built: the constant "name" and the trigger event's
                        // property. ObjectKeyInputIndex relies on this order.
                        _handler.Inputs.Clear();
                        Service = GetService("keyAndValueToObject");
                        new AtHandler.Input(_handler) { Data = "name" };
                        new AtHandler.Input(_handler) { WidgetId = TriggerWidget?.Id, Property = Event?.EventArg.Property };
                    }
                    else
                    {
                        // Every other action resets the service; SetUpHandlerForService decides
                        // the name written to the handler.
                        Service = null; //ServiceNameがない場合は、passを設定する
                    }
                })
                .AddTo(CompositeDisposable);

            // This second observer of Action is independent of the first. When the new action
            // takes a user-typed filterKey, the filter column defaults to the target table's first
            // column.
            this.ObserveProperty(x => Action, false)
                .Where(x => x != null && x.Args.Any(y => y.Name == "filterKey" && y.InputType == InputType.UserInput))
                .Subscribe(x =>
                {
                    SetFilterColumn(TargetWidget);
                })
                .AddTo(CompositeDisposable);

        }

        public bool IsWdgtDispType(AtWidget widget, WidgetType type)
        {
            // A null widget matches no display type.
            return widget?.DisplayType == type;
        }

        private bool IsTriggerTargetCombo(WidgetType triggerType, WidgetType targetType)
        {
            // Both the current trigger and the current target must have the given display types.
            return IsWdgtDispType(TriggerWidget, triggerType) && IsWdgtDispType(TargetWidget, targetType);
        }

        private bool IsTriggerTargetActionCombo(WidgetType triggerType, WidgetType targetType, string actionName)
        {
            // Tests the current Action property.
            return IsTriggerTargetActionCombo(triggerType, targetType, actionName, Action);
        }

        private bool IsTriggerTargetActionCombo(WidgetType triggerType, WidgetType targetType, string actionName, WidgetAction action)
        {
            // The action name is compared only when both display types match, and a null action
            // never matches. The explicit parameter lets the Action observer test the value it
            // received.
            if (IsTriggerTargetCombo(triggerType, targetType))
            {
                return action?.Name == actionName;
            }
            return false;
        }

        /// <summary>
        /// イベントの監視オブジェクトを設定し、登録する
        /// </summary>
        private void SubscribeInteractions()
        {
            //トリガーWidget更新用
            Interaction<IdChanged>().Where(x => x.Item == TriggerWidget).Subscribe(x => {
                // Id edits are copied into the stored trigger so the handler keeps referring to
                // the renamed widget.
                var trigger = _handler.Triggers.FirstOrDefault();
                if (trigger != null) trigger.WidgetId = (x.Item as AtWidget).Id;
            }).AddTo(CompositeDisposable); //ウィジェット取得用
            // Clearing TriggerWidget also runs its observer, which resets event, service, inputs
            // and listeners.
            Interaction<Deleted>().Where(x => x.Item == TriggerWidget).Subscribe(_ =>
            {
                TriggerWidget = null;
                TargetWidget = null;
            }).AddTo(CompositeDisposable);
            Interaction<TypeChanged>().Where(x => x.Item == TriggerWidget).Subscribe(x => {
                // If the retyped widget still has an id and events, its first event is selected;
                // otherwise the trigger is dropped. The target is cleared in both branches because
                // the old action may not suit the new type.
                if (TriggerWidgetFilter(x.Item as AtWidget))
                {
                    Event = (x.Item as AtWidget)?.Option.Info.Events.FirstOrDefault();
                }
                else
                {
                    TriggerWidget = null; //イベント持ってないウィジェットに対し、無効化する
                }
                TargetWidget = null;
            }).AddTo(CompositeDisposable);

            //TriggerWidgetのData Sourceの更新
            Interaction<DataSourceChanged>().Where(x => x.Item == TriggerWidget).Subscribe(x =>
            {
                //BoM -> User Attribute（Updata Data）の場合は、Data Sourceにも反映させる
                if (IsTriggerTargetCombo(WidgetType.BoMTable, WidgetType.UserAttributeTable))
                {
                    // Keeps a BoMTable-to-UserAttributeTable pair on one data source, matching the
                    // copy made when updateData is chosen.
                    TargetWidget.Option.DataSource = TriggerWidget.Option.DataSource;
                }

            }).AddTo(CompositeDisposable);

            //ターゲットWidget用
            Interaction<IdChanged>().Where(x => x.Item == TargetWidget).Subscribe(x =>
            {
                var listener = _handler.Listeners.FirstOrDefault();
                // Id edits are copied into the stored listener so it keeps referring to the
                // renamed target.
                if (listener != null) listener.WidgetId = (x.Item as AtWidget).Id;
            }).AddTo(CompositeDisposable); //ウィジェット取得用
            Interaction<Deleted>().Where(x => x.Item == TargetWidget).Subscribe(x => {
                // Clearing the target makes the TargetWidget observer set Action to null, which
                // clears the handler's listeners and inputs.
                TargetWidget = null;
            }).AddTo(CompositeDisposable);
            Interaction<TypeChanged>().Where(x => x.Item == TargetWidget).Subscribe(x => {
                // A retyped target is dropped like a deleted one, because its actions may no
                // longer fit.
                TargetWidget = null;
            }).AddTo(CompositeDisposable);


            //FilterColumn表示に関する処理
            this.ObserveProperty(x => TargetWidget, true).Subscribe(_ => OnPropertyChanged(() => CanSelectFilterColumn)).AddTo(CompositeDisposable);
            this.ObserveProperty(x => Action, true).Subscribe(_ => OnPropertyChanged(() => CanSelectFilterColumn)).AddTo(CompositeDisposable);
            Interaction<TypeChanged>().Where(x => x.Item == TriggerWidget || x.Item == TargetWidget).Subscribe(_ => OnPropertyChanged(() => CanSelectFilterColumn)).AddTo(CompositeDisposable);

            //ReverseTrigger & ReverseAction 用
            this.ObserveProperty(x => TargetWidget, true).Subscribe(_ => OnPropertyChanged(() => CanSelectReverseTriggerAction)).AddTo(CompositeDisposable);
            Interaction<TypeChanged>().Where(x => x.Item == TriggerWidget || x.Item == TargetWidget).Subscribe(_ => OnPropertyChanged(() => CanSelectReverseTriggerAction)).AddTo(CompositeDisposable);
            Interaction<Deleted>().Where(x => x.Item == TriggerWidget || x.Item == TargetWidget).Subscribe(_ => OnPropertyChanged(() => CanSelectReverseTriggerAction)).AddTo(CompositeDisposable);

            // Reverse-link availability of every TriggerAction in the relation depends on this
            // link's widgets, so each change re-notifies all of them. Removing any entry from the
            // relation does the same.
            this.ObserveProperty(x => TargetWidget, true).Subscribe(_ => PropertyChangeInList()).AddTo(CompositeDisposable);
            this.ObserveProperty(x => Action, true).Subscribe(_ => PropertyChangeInList()).AddTo(CompositeDisposable);
            Interaction<TypeChanged>().Where(x => x.Item == TriggerWidget).Subscribe(_ => PropertyChangeInList()).AddTo(CompositeDisposable);
            Interaction<Deleted>().Where(x => x.Item == TriggerWidget).Subscribe(_ => PropertyChangeInList()).AddTo(CompositeDisposable);
            AtFormula.Instance.Relation.TriggerActions.CollectionChangedAsObservable()
                .Where(x => x.Action == NotifyCollectionChangedAction.Remove)
                .Subscribe(x => PropertyChangeInList()).AddTo(CompositeDisposable);


            //FilterKey（枠選択・文字列入力）用
            this.ObserveProperty(x => CanSelectFilterColumn, false).Where(x => !x)
                .Subscribe(_ => FilterColumns = new List<AtWidget.Column>()).AddTo(CompositeDisposable);
            // If any selected column changes its id, filterKey is rewritten from the columns'
            // current ObjectKeys.
            Interaction<IdChanged>().Where(x => FilterColumns != null && FilterColumns.Contains(x.Item)).Subscribe(x => UpdateFilterKey()).AddTo(CompositeDisposable); //ウィジェット取得用


            //CanInputPropertyKeyとCanInputTargetPropertyKey、OnPropertyChangedがなければ、セットしない
            this.ObserveProperty(x => TargetWidget, true).Subscribe(_ => OnPropertyChanged(() => CanInputPropertyKey)).AddTo(CompositeDisposable);
            this.ObserveProperty(x => Action, true).Subscribe(_ => OnPropertyChanged(() => CanInputPropertyKey)).AddTo(CompositeDisposable);
            Interaction<TypeChanged>().Where(x => x.Item == TriggerWidget || x.Item == TargetWidget).Subscribe(_ => OnPropertyChanged(() => CanInputPropertyKey)).AddTo(CompositeDisposable);
            // Only the local key is cleared here. UpdateObjectKey sees CanInputPropertyKey false
            // and leaves the handler input unchanged.
            this.ObserveProperty(x => CanInputPropertyKey, true).Where(x => x == false).Subscribe(_ => PropertyKey = null).AddTo(CompositeDisposable);

            this.ObserveProperty(x => TargetWidget, true).Subscribe(_ => OnPropertyChanged(() => CanInputTargetPropertyKey)).AddTo(CompositeDisposable);
            this.ObserveProperty(x => Action, true).Subscribe(_ => OnPropertyChanged(() => CanInputTargetPropertyKey)).AddTo(CompositeDisposable);
            Interaction<TypeChanged>().Where(x => x.Item == TriggerWidget || x.Item == TargetWidget).Subscribe(_ => OnPropertyChanged(() => CanInputTargetPropertyKey)).AddTo(CompositeDisposable);
            // This does not reach filterKey, because the setter writes it only while the CSVTable
            // changeFilter combination still holds.
            this.ObserveProperty(x => CanInputTargetPropertyKey, true).Where(x => x == false).Subscribe(_ => TargetPropertyKey = null).AddTo(CompositeDisposable);

        }

        private void PropertyChangeInList()
        {
            // Iterates a snapshot via ToList, notifying every TriggerAction in the relation.
            AtFormula.Instance.Relation.TriggerActions.ToList().ForEach(x =>
            {
                //ReverseTrigger設定可否を、コンボボックスの所属する画面に通知する
                x.OnPropertyChanged(() => CanSetReverseTriggerAction);
            });
        }
        #endregion

        #region 公開プロパティ
        /// <summary>
        /// 割り当て済みのWidget情報（＝アイコン）のIDを設定・取得する
        /// </summary>
        public string Id
        {
            get => _handler.Id;
            set
            {
                // Writes through to the handler and notifies only on a real change.
                if (value != _handler.Id)
                {
                    _handler.Id = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// トリガー(呼出)側ウィンジェットを設定・取得する
        /// </summary>
        public AtWidget TriggerWidget
        {
            get => _triggerWidget; set
            {
                // On change, the stored triggers are replaced, and the previously selected event
                // rebuilds a trigger for the new widget before the field is updated. The
                // TriggerWidget observer then sets Event to the new widget's first event, which
                // rebuilds the trigger again.
                if (value != _triggerWidget)
                {
                    //(変更された場合に)以前のTriggerを削除
                    _handler.Triggers.Clear();
                    //Tirgger/Eventの情報が含まれるので、必ず実施する
                    _event?.SetTrigger(_handler, value);
                }
                Set(ref _triggerWidget, value);
            }
        }

        /// <summary>
        /// トリガー側のイベントを設定・取得する
        /// </summary>
        public WidgetEvent Event
        {
            get => _event; set
            {
                if (value != _event)
                {
                    //(変更された場合に)以前のTriggerを削除
                    _handler.Triggers.Clear();
                    // Uses the already-updated TriggerWidget, so when called from the
                    // TriggerWidget observer the trigger pairs the new widget with the new event.
                    value?.SetTrigger(_handler, TriggerWidget);
                }
                Set(ref _event, value);
            }
        }

        /// <summary>
        /// サービスのリストを取得する
        /// </summary>
        public static IReadOnlyList<ServiceInfo> Services => ServiceInfo.GetAll();

        /// <summary>
        /// 名前とサービス情報を関連付けたものを取得する
        /// </summary>
        /// <param name="name">名前</param>
        /// <returns>処理結果</returns>
        public static ServiceInfo GetService(string name)
        {
            // Returns null when no service has the name.
            return Services.FirstOrDefault(y => y.Name == name);
        }

        /// <summary>
        /// サービスを設定・取得する
        /// </summary>
        public ServiceInfo Service
        {
            get => _service;
            set
            {
                // The handler is updated before the field, because SetUpHandlerForService compares
                // the new value with the old _service to decide whether to rebuild inputs.
                SetUpHandlerForService(value);
                Set(ref _service, value);
            }
        }

        /// <summary>
        /// サービス情報が更新された時、Hanlerの更新を行う
        /// </summary>
        /// <param name="serviceNew"></param>
        private void SetUpHandlerForService(ServiceInfo serviceNew)
        {
            // The name is written even when the service is unchanged, so a null service always
            // records "pass".
            _handler.ServiceName = serviceNew?.Name ?? "pass"; //ServiceNameがない場合は、passを設定する
            
            //サービス情報が変更できるサービスに限る処理
            //切り替わったら、
            if (serviceNew == _service)
            {
                return;
            }

            // printViews gets three inputs, constructed in order: the Model3D widget id, the
            // ViewCarousel widget id, and the render mode, which defaults to Illustration.
            // Model3dWidget, ViewCarouselWidget and RenderMode read positions 0, 1 and 2.
            if (serviceNew?.Name == "printViews")
            {
                //変更後のサービスが詳細表示だった場合、
                _handler.Inputs.Clear();
                new AtHandler.Input(_handler); //Model3D
                new AtHandler.Input(_handler); //ViewCarousel
                new AtHandler.Input(_handler); //RenderMode
                _handler.Inputs[2].Data = RenderModeType.Illustration.ToString();
            }
            else if (serviceNew?.Name == "openURL")
            {
                // openURL gets one input that reads the selectedCellValue property of the widget
                // in the handler's first trigger.
                _handler.Inputs.Clear();
                new AtHandler.Input(_handler);
                _handler.Inputs[0].WidgetId = _handler.Triggers.FirstOrDefault().WidgetId;
                _handler.Inputs[0].Property = "selectedCellValue";
            }
        }

        /// <summary>
        /// ターゲット(受)側イベントを設定・取得する
        /// </summary>
        public AtWidget TargetWidget
        {
            get => _targetWidget; set
            {
                // Touches no handler state; the TargetWidget observer updates the listener id and
                // chooses the action.
                Set(ref _targetWidget, value);
            }
        }

        /// <summary>
        /// Illustration Modeを取得・設定する
        /// ※サービス「詳細表示」のみ有効。それ以外のサービスの場合は、nullを返す
        /// </summary>
        public RenderModeType? RenderMode
        {
            get
            {
                //対象のサービスが、Print Viewの場合のみ
                if (Service?.Name != "printViews") return null;
                // Reads position 2 set up for printViews; data that does not parse as a
                // RenderModeType yields null.
                return ConvertStringToRenderMode(_handler.Inputs[2].Data);
            }
            set
            {
                //対象のサービスが、Print Viewの場合のみ
                if (Service?.Name != "printViews") return;
                // A null mode is stored as null data, which the getter turns back into null.
                _handler.Inputs[2].Data = value == null ? null : value.ToString();
            }
        }

        private RenderModeType? ConvertStringToRenderMode(string renderMode)
        {
            // TryParse without ignoreCase needs an exact-case name; numeric strings also parse.
            if (Enum.TryParse<RenderModeType>(renderMode, out RenderModeType outputMode))
            {
                return outputMode;
            }
            return null;
        }

        /// <summary>
        /// Model3D Widgetを取得・設定する
        /// ※サービス「詳細表示」のみ有効。それ以外のサービスの場合は、null
        /// </summary>
        public AtWidget Model3dWidget
        {
            get 
            {                
                if (Service?.Name != "printViews") return null; //対象のサービスが、Print Viewの場合のみ                
                // Resolves the stored id against the current layout on every read rather than
                // caching the widget.
                return AtFormula.Instance.Layout.FindWidgetById(_handler.Inputs[0].WidgetId);
            }
            set
            {
                if (Service?.Name != "printViews") return; //対象のサービスが、Print Viewの場合のみ
                // Equal ids skip both the write and the notification; a null value stores a null
                // id.
                if (value?.Id == _handler.Inputs[0].WidgetId) return;
                _handler.Inputs[0].WidgetId = value?.Id;
                OnPropertyChanged(nameof(Model3dWidget));
            }
        }

        /// <summary>
        /// ViewCarousel Widgetを取得・設定する
        /// ※サービス「詳細表示」のみ有効。それ以外のサービスの場合は、null
        /// </summary>
        public AtWidget ViewCarouselWidget
        {
            get
            {
                if (Service?.Name != "printViews") return null; //対象のサービスが、Print Viewの場合のみ
                // Same lookup as Model3dWidget, using input position 1.
                return AtFormula.Instance.Layout.FindWidgetById(_handler.Inputs[1].WidgetId);
            }
            set
            {
                if (Service?.Name != "printViews") return; //対象のサービスが、Print Viewの場合のみ
                if (value?.Id == _handler.Inputs[1].WidgetId) return;
                _handler.Inputs[1].WidgetId = value?.Id;
                OnPropertyChanged(nameof(ViewCarouselWidget));
            }
        }


        /// <summary>
        /// ターゲット側メソッドを設定・取得する
        /// </summary>
        public WidgetAction Action
        {
            get => _action; set
            {
                if (value != _action)
                {
                    _handler.Listeners.Clear();
                    // On change, the listener is rebuilt for the current target and all inputs are
                    // discarded. The event's inputs are re-added only when an action exists, and
                    // the Action observers then add service-specific inputs on top.
                    value?.SetListener(_handler, TargetWidget);
                    _handler.Inputs.Clear(); //TargetWidgetとActionのメソッドで生成されたものは、いったん全部クリアする
                    if (value != null) Event?.SetInput(_handler, TriggerWidget);
                }
                Set(ref _action, value);
            }
        }
        #endregion

        #region フィルタ列の選択

        /// <summary>
        /// フィルタすべき列をSingleColumn / FilterColumnsに設定する
        /// </summary>
        /// <param name="target"></param>
        private void SetFilterColumn(AtWidget target)
        {
            // Only the four table display types yield a default column; other types clear both
            // FilterColumns and SingleColumn. A table with columns A and B gives FilterColumns [A]
            // and SingleColumn A, while a table without columns gives an empty list and null.
            if (target == null)
            {
                return;
            }

            AtWidget.Column selectedColumn = null;
            switch (target.DisplayType)
            {
                case WidgetType.BoMTable:
                    selectedColumn = (target.Option as BoMTableOption).Columns.FirstOrDefault();
                    break;
                case WidgetType.PMITable:
                    selectedColumn = (target.Option as PMITableOption).Columns.FirstOrDefault();
                    break;
                case WidgetType.CSVTable:
                    selectedColumn = (target.Option as CSVTableOption).Columns.FirstOrDefault();
                    break;
                case WidgetType.UserAttributeTable:
                    selectedColumn = (target.Option as UserAttributeTableOption).Columns.FirstOrDefault();
                    break;
                default:
                    FilterColumns = null;
                    SingleColumn = null;
                    return;
            }
            // Assigned through the property, so filterKey is also rewritten for TextFilter
            // triggers.
            FilterColumns = selectedColumn == null ? new List<AtWidget.Column>() : new List<AtWidget.Column>() { selectedColumn };
            SingleColumn = FilterColumns != null ? selectedColumn : null;
        }
        #endregion

        #region 候補リスト
        /// <summary>
        /// トリガー側のウィンジェットの候補を取得する
        /// </summary>
        public IFilteredReadOnlyObservableCollection<AtWidget> TriggerWidgetCandidates { get; }

        /// <summary>
        /// ターゲット側のウィンジェットの候補を取得する
        /// </summary>
        public IFilteredReadOnlyObservableCollection<TargetCandidateEvaluator> TargetWidgetCandidates { get; }

        /// <summary>
        /// Model3D表示のウィジェット候補を取得する
        /// </summary>
        public IFilteredReadOnlyObservableCollection<AtWidget> Model3dWidgetCandidates { get; }

        /// <summary>
        /// 3View表示のウィジェット候補を取得する
        /// </summary>
        public IFilteredReadOnlyObservableCollection<AtWidget> ViewCarouselWidgetCandidates { get; }

        #endregion

        /// <summary>
        /// 与えられたトリガーをサポートしているか評価する。
        /// </summary>
        private bool TriggerWidgetFilter(AtWidget source)
        {
            // Widgets without an id or option are excluded, as are those whose info lists no
            // events.
            if (source?.Id == null)
            {
                return false;
            }

            if (source?.Option == null)
            {
                return false;
            }

            return source.Option.Info.Events.Any();
        }

        /// <summary>
        /// イベント・サービス・アクション間で引数の型が接続可能か評価する
        /// </summary>
        public static bool MatchArgsType(WidgetEvent triggerEvent, ServiceInfo service, WidgetAction action)
        {
            // Without a service, the action must accept the event directly. With one, the event
            // must feed the service and the service must feed the action.
            if (triggerEvent == null || action == null)
            {
                return false;
            }
            if (service == null)
            {
                return action.IsConnectable(triggerEvent);
            }
            return service.IsConnectable(triggerEvent) && action.IsConnectable(service);
        }

        /// <summary>
        /// 逆動作設定を設定するか評価する（Model3DからPMITableを選択時のみ利用可能）
        /// トリガー側のウィジェットがModel3D、かつ、
        /// ターゲット側のウィジェット表示タイプがPMIであった場合
        /// ターゲット側のウィジェット表示タイプがPMI、かつ、
        /// トリガー側のウィジェット表示タイプがModel3Dであった場合
        /// のみ、Trueを返す
        /// </summary>
        public bool CanSelectReverseTriggerAction
        {
            get
            {
                // The Model3D side is tested by its actual Type and the PMITable side by its
                // DisplayType.
                if (TriggerWidget?.Type == ActualWidgetType.Model3D && TargetWidget?.DisplayType == WidgetType.PMITable)
                {
                    return true;
                }
                if (TriggerWidget?.DisplayType == WidgetType.PMITable && TargetWidget?.Type == ActualWidgetType.Model3D)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// ターゲットWidget & Actionに対し、逆トリガーアクションが必要な組み合わせかを評価する
        /// </summary>
        public bool CanSetReverseTriggerAction
        {
            get
            {
                // Scans the relation for an opposite link: a trigger on this target, a listener on
                // this trigger, and the pass service. Finding one makes the result false; with A→B
                // here and B→A using pass it is false, but if B→A uses getObjectValue it is true.
                // A missing id on either side gives true.
                bool reverseTriggerActionExist = false;

                //TriggerWidgetとTargetWidgetが同一ではないことは確認済み
                string triggerWidgetId = TriggerWidget?.Id;
                string targetWidgetId = TargetWidget?.Id;
                if (triggerWidgetId != null && targetWidgetId != null)
                {
                    //1. TriggerWidget・TargetWidget両方が、AtMonitor内に存在する場合

                    AtFormula.Instance.Relation.TriggerActions.ToList().ForEach(x =>
                    {
                        //2. 取得したTriggerActionのTriggerWidgetとTriggerAcitonのTargetWidgetが、取得したTriggerActionのTarget・TriggerのWidgetIdが
                        if (x.Handler.Triggers.FirstOrDefault()?.WidgetId == null || x.Handler.Listeners == null)
                        {
                            return;
                        }

                        if (x.Handler.Triggers.FirstOrDefault()?.WidgetId == targetWidgetId)
                        {
                            if (x.Handler.Listeners.FirstOrDefault()?.WidgetId == triggerWidgetId && x.Handler.ServiceName == "pass")
                            {
                                //見つけた時点でフラグ立ててベリー
                                reverseTriggerActionExist = true;
                            }
                        }
                    });
                }
                return !reverseTriggerActionExist;
            }
            // Stores the backing field and notifies; the getter recomputes from the relation
            // regardless.
            set => Set(ref _canSetReverseTriggerAction, value);

        }

        /// <summary>
        /// フィルタカラムの選択可否
        /// </summary>
        public bool CanSelectFilterColumn => TargetWidget?.Option is ITableWidgetOption
            && Action?.Name == "changeFilter"
            && Action.Args.Any(x => x.InputType == InputType.UserInput && x.Name == "filterKey")
            && !IsTriggerTargetCombo(WidgetType.CSVTable, WidgetType.CSVTable);

        /// <summary>
        /// フィルタカラムを設定・取得する
        /// (プロパティフォーカス値がリストの場合はリスト。)
        /// </summary>
        public List<AtWidget.Column> FilterColumns
        {
            get { return _filterColumns; }
            set
            {
                // Compared by reference, so assigning a new list with the same columns still
                // rewrites filterKey and notifies.
                if (value != _filterColumns)
                {
                    _filterColumns = value;
                    UpdateFilterKey();                    
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 枠選択用のカラムを設定・取得する
        /// </summary>
        public AtWidget.Column SingleColumn
        {
            get { return _singleColumn; }
            set
            {
                if (value != _singleColumn)
                {
                    _singleColumn = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// プロパティキー文字列入力の有効/無効を取得する
        /// </summary>
        public bool CanInputPropertyKey
        {
            get
            {
                // Key entry is enabled for reactive-text targets, for the keyAndValueToObject
                // service, and for a CSVTable-to-CSVTable changeFilter link.
                if (TargetWidget?.Option is ReactiveTextOption)
                {
                    return true;
                }

                if (Service?.Name == "keyAndValueToObject")
                {
                    return true;
                }

                return IsTriggerTargetActionCombo(WidgetType.CSVTable, WidgetType.CSVTable, "changeFilter");
            }
        }

        /// <summary>
        /// ターゲットのプロパティキー文字列入力の有効/無効を取得する
        /// </summary>
        public bool CanInputTargetPropertyKey => IsTriggerTargetActionCombo(WidgetType.CSVTable, WidgetType.CSVTable, "changeFilter");

        /// <summary>
        /// プロパティキーを設定・取得する
        /// </summary>
        public string PropertyKey
        {
            get
            {
                return _propertyKey;
            }
            set
            {
                if (value != _propertyKey)
                {
                    _propertyKey = value;

                    // The field is set before UpdateObjectKey so that later notifications read the
                    // new key. The handler input is written only while key entry is enabled.
                    UpdateObjectKey(value);

                    OnPropertyChanged();
                }
            }
        }


        /// <summary>
        /// ターゲットのプロパティキーを設定・取得する
        /// </summary>
        public string TargetPropertyKey
        {
            get
            {
                return _targetPropertyKey;
            }
            set
            {
                if (value != _targetPropertyKey)
                {
                    _targetPropertyKey = value;

                    if (IsTriggerTargetActionCombo(
                        WidgetType.CSVTable, WidgetType.CSVTable, "changeFilter"))
                    {
                        // filterKey is stored here as a plain string; the constructor also accepts
                        // the array form and takes its first element.
                        _handler.Listeners.FirstOrDefault().Arguments["filterKey"] = value;
                    }

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// フィルタキーを取得する
        /// (プロパティフォーカス値がリストの場合はリスト。)
        /// </summary>
        private List<AtWidget.Column> GetFilterColumn()
        {
            // Returns null when the target is not a table, there is no listener or argument map,
            // or filterKey is absent. Otherwise it keeps the table columns whose ObjectKey is in
            // the filterKey array, in table order: keys [b, a] over columns a, b, c give [a, b].
            if (!(TargetWidget?.Option is ITableWidgetOption options))
            {
                return null;
            }
            if (_handler.Listeners.FirstOrDefault()?.Arguments == null)
            {
                return null;
            }
            var args = _handler.Listeners.FirstOrDefault().Arguments;
            if (!args.ContainsKey("filterKey"))
            {
                return null;
            }
            return options.Columns.Where(x => Array.IndexOf((string[])args["filterKey"], x.ObjectKey) >= 0).ToList();
        }


        /// <summary>
        /// Null when the target is absent or not a table.
        /// </summary>
        public ObservableCollection<AtWidget.Column> AllColumns => (TargetWidget?.Option as ITableWidgetOption)?.Columns;

        /// <summary>
        /// プロパティキーを取得する
        /// </summary>
        private string GetPropertyKey()
        {
            if (!CanInputPropertyKey) return null;

            // Reads ObjectKey from the input position chosen by the current service.
            return _handler.GetInput(ObjectKeyInputIndex)?.ObjectKey;
        }

        /// <summary>
        /// 対象 FilterColumnsが変わった場合、Filterkeyを更新する（Trigger側の変更を受けて）
        /// </summary>
        private void UpdateFilterKey()
        {
            // Only TextFilter triggers write filterKey, and only into an existing entry. A null
            // FilterColumns writes null, and an empty list writes an empty array.
            if (!(TriggerWidget?.Option is TextFilterOption))
            {
                return;
            }

            var listener = _handler.Listeners.FirstOrDefault();
            if (listener?.Arguments != null && listener.Arguments.ContainsKey("filterKey"))
            {
                listener.Arguments["filterKey"] = _filterColumns?.Select(x => x.ObjectKey).ToArray();
            }
        }

        /// <summary>
        /// ObjectKeyの更新（TargetWidget側の変更を受けて）
        /// </summary>
        private void UpdateObjectKey(string key)
        {
            if (!CanInputPropertyKey)
            {
                return;
            }

            // A missing input at that position is ignored.
            AtHandler.Input input = _handler.GetInput(ObjectKeyInputIndex);
            if (input != null)
            {
                input.ObjectKey = key;
            }
        }

        private int ObjectKeyInputIndex
        {
            get
            {
                // The changeView setup puts the constant "name" input first for
                // keyAndValueToObject, so the key lives at position 1; every other service uses
                // position 0.
                if (Service?.Name == "keyAndValueToObject")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
