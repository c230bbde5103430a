-- TelneRex's database: the tables the pages read and write, and the two procedures they call.
-- Loading it again keeps the rows and replaces the procedures.

CREATE TABLE IF NOT EXISTS users (
  user VARCHAR(50) PRIMARY KEY,
  phone VARCHAR(20) NOT NULL,
  pw VARCHAR(20) NOT NULL,
  check_pw VARCHAR(5) NOT NULL DEFAULT 'TRUE',
  cgroup VARCHAR(50) NOT NULL DEFAULT '',
  department VARCHAR(50) NOT NULL DEFAULT '',
  gb VARCHAR(20) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS stores (
  sname VARCHAR(100) PRIMARY KEY
);

CREATE TABLE IF NOT EXISTS products (
  prodcode VARCHAR(50) PRIMARY KEY,
  brand VARCHAR(100) NOT NULL DEFAULT '',
  maincategory VARCHAR(100) NOT NULL DEFAULT '',
  prodname VARCHAR(200) NOT NULL DEFAULT '',
  barcode VARCHAR(50) NOT NULL DEFAULT '',
  speccode VARCHAR(50) NOT NULL DEFAULT '',
  shape VARCHAR(50) NOT NULL DEFAULT '',
  companyname VARCHAR(100) NOT NULL DEFAULT '',
  main_q INT NOT NULL DEFAULT 0,
  online_q INT NOT NULL DEFAULT 0,
  location VARCHAR(50) NOT NULL DEFAULT '',
  rackni_loc VARCHAR(50) NOT NULL DEFAULT '',
  rackni_q INT NOT NULL DEFAULT 0
);

-- strgb holds the status name: 시작전, 수집중, 수집완료, 포장대기, 포장중, 완료.
CREATE TABLE IF NOT EXISTS orders (
  code VARCHAR(50) PRIMARY KEY,
  store VARCHAR(100) NOT NULL,
  reference VARCHAR(100) NOT NULL DEFAULT '',
  orderdate DATE NOT NULL,
  delivery VARCHAR(200) NOT NULL DEFAULT '',
  orderer VARCHAR(50) NOT NULL DEFAULT '',
  strgb VARCHAR(10) NOT NULL DEFAULT '시작전',
  worker VARCHAR(50) NOT NULL DEFAULT '',
  note VARCHAR(200) NOT NULL DEFAULT '',
  print_count INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS order_items (
  order_code VARCHAR(50) NOT NULL,
  prodcode VARCHAR(50) NOT NULL,
  ordered INT NOT NULL DEFAULT 0,
  picked INT NOT NULL DEFAULT 0,
  packed INT NOT NULL DEFAULT 0,
  available INT NOT NULL DEFAULT 0,
  strgb VARCHAR(10) NOT NULL DEFAULT '시작전',
  worker VARCHAR(50) NOT NULL DEFAULT '',
  note VARCHAR(200) NOT NULL DEFAULT '',
  PRIMARY KEY (order_code, prodcode)
);

CREATE TABLE IF NOT EXISTS app_log (
  id INT AUTO_INCREMENT PRIMARY KEY,
  logged_at TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  page VARCHAR(200),
  message TEXT,
  uid VARCHAR(50),
  department VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS `0_app_init` (
  AppName VARCHAR(50) PRIMARY KEY,
  ServerName VARCHAR(100) NOT NULL DEFAULT '',
  Version VARCHAR(20) NOT NULL,
  OTAURL VARCHAR(200) NOT NULL DEFAULT '',
  ExtStr VARCHAR(200) NOT NULL DEFAULT ''
);
INSERT IGNORE INTO `0_app_init` (AppName, ServerName, Version) VALUES ('TelneRex', 'localhost', '1.0.0');

CREATE TABLE IF NOT EXISTS BA_useraccess (
  IDX INT AUTO_INCREMENT PRIMARY KEY,
  IDNUMBER VARCHAR(50) NOT NULL DEFAULT '',
  USERNAME VARCHAR(50) NOT NULL DEFAULT '',
  DBIP VARCHAR(100) NOT NULL DEFAULT '',
  DBPORT VARCHAR(10) NOT NULL DEFAULT '',
  DBID VARCHAR(50) NOT NULL DEFAULT '',
  DBPASS VARCHAR(50) NOT NULL DEFAULT '',
  DBNAME VARCHAR(50) NOT NULL DEFAULT ''
);

DELIMITER //

CREATE OR REPLACE PROCEDURE App_Login(IN op VARCHAR(20), IN p1 VARCHAR(200), IN p2 VARCHAR(200), IN p3 VARCHAR(200), IN p4 VARCHAR(200))
BEGIN
  IF op = 'Login' THEN
    SELECT user, phone, pw, check_pw, cgroup, department, gb FROM users WHERE user = p1 AND pw = p2;
  ELSEIF op = 'ChangePW' THEN
    UPDATE users SET pw = p1, check_pw = 'FALSE' WHERE user = p2;
  ELSEIF op = 'Get_GNames' THEN
    SELECT sname FROM stores ORDER BY sname;
  END IF;
END //

-- The clause arguments (" AND a.brand = '...'", " AND strgb = '...'") are appended as they come;
-- every plain value is bound.
CREATE OR REPLACE PROCEDURE JuNi_Cal(IN op VARCHAR(10), IN p1 VARCHAR(500), IN p2 VARCHAR(500), IN p3 VARCHAR(500), IN p4 VARCHAR(500),
                                     IN p5 VARCHAR(500), IN p6 VARCHAR(500), IN p7 VARCHAR(500), IN p8 VARCHAR(500), IN p9 VARCHAR(500))
BEGIN
  SET @text = CONCAT('%', p1, '%');
  IF op = '1' THEN
    SET @sql = CONCAT('SELECT a.prodcode, a.brand, a.maincategory, a.prodname, a.barcode, a.speccode, a.shape, a.companyname, ',
      'a.main_q + a.online_q AS total_q, a.main_q, a.online_q, a.location, a.rackni_loc, a.rackni_q FROM products a ',
      'WHERE (a.prodcode LIKE ? OR a.speccode LIKE ? OR a.brand LIKE ? OR a.maincategory LIKE ? OR a.prodname LIKE ? OR a.barcode LIKE ? OR a.shape LIKE ?)',
      p2, p3, ' ORDER BY a.prodname');
    PREPARE stmt FROM @sql;
    EXECUTE stmt USING @text, @text, @text, @text, @text, @text, @text;
    DEALLOCATE PREPARE stmt;
  ELSEIF op = '18' THEN
    SELECT DISTINCT brand, maincategory FROM products ORDER BY brand, maincategory;
  ELSEIF op = '2' THEN
    SET @store = p2, @worker = p3;
    SET @sql = CONCAT('SELECT o.code AS Str0, o.store AS Str1, o.reference AS Str2, ',
      '(SELECT IFNULL(SUM(i.ordered), 0) FROM order_items i WHERE i.order_code = o.code) AS Str3, ',
      '(SELECT COUNT(*) FROM order_items i WHERE i.order_code = o.code) AS Str4, ',
      'DATE_FORMAT(o.orderdate, ''%Y-%m-%d'') AS Str5, '''' AS Str6, o.delivery AS Str7, o.orderer AS Str8, o.strgb AS Str9, ',
      'o.worker AS Str10, '''' AS Str11, o.note AS Str12 FROM orders o ',
      'WHERE (o.store LIKE ? OR o.code LIKE ? OR o.reference LIKE ? OR o.worker LIKE ?) ',
      'AND (? = '''' OR o.store = ?) AND (? = '''' OR o.worker = ?)', p4, ' ORDER BY o.orderdate, o.code');
    PREPARE stmt FROM @sql;
    EXECUTE stmt USING @text, @text, @text, @text, @store, @store, @worker, @worker;
    DEALLOCATE PREPARE stmt;
  ELSEIF op = '3' THEN
    SET @order = p3;
    SET @sql = CONCAT('SELECT i.order_code AS Str0, i.prodcode AS Str1, '''' AS Str2, '''' AS Str3, i.ordered AS Str4, i.picked AS Str5, ',
      'i.packed AS Str6, '''' AS Str7, '''' AS Str8, '''' AS Str9, '''' AS Str10, i.strgb AS Str11, i.worker AS Str12, ',
      '(SELECT o.print_count FROM orders o WHERE o.code = i.order_code) AS Str13, p.maincategory AS Str14, p.prodname AS Str15, ',
      'i.available AS Str16, p.location AS Str17, p.brand AS Str18, p.barcode AS Str19, p.shape AS Str20, '''' AS Str21, ',
      'p.speccode AS Str22, '''' AS Str23, i.note AS Str24 FROM order_items i JOIN products p ON p.prodcode = i.prodcode ',
      'WHERE i.order_code = ? AND (p.barcode LIKE ? OR i.prodcode LIKE ? OR p.prodname LIKE ? OR p.maincategory LIKE ? OR p.location LIKE ?)',
      p5, ' ORDER BY p.location, i.prodcode');
    PREPARE stmt FROM @sql;
    EXECUTE stmt USING @order, @text, @text, @text, @text, @text;
    DEALLOCATE PREPARE stmt;
  ELSEIF op = '4' THEN
    IF p4 = '1' THEN
      UPDATE order_items SET picked = picked + p3, worker = p5 WHERE order_code = p1 AND prodcode = p2;
    ELSEIF p4 = '3' THEN
      UPDATE order_items SET packed = packed + p3, worker = p5 WHERE order_code = p1 AND prodcode = p2;
    ELSEIF p4 = '4' AND p2 = '' THEN
      UPDATE orders SET print_count = print_count + 1 WHERE code = p1;
    END IF;
  ELSEIF op = '5' THEN
    SET @status = CASE p2 WHEN '0' THEN '시작전' WHEN '1' THEN '수집중' WHEN '2' THEN '수집완료'
                          WHEN '25' THEN '포장대기' WHEN '3' THEN '포장중' WHEN '4' THEN '완료' END;
    IF p3 = '' THEN
      UPDATE orders SET strgb = @status, worker = p4 WHERE code = p1;
      UPDATE order_items SET strgb = @status, worker = p4 WHERE order_code = p1;
    ELSE
      UPDATE order_items SET strgb = @status, worker = p4 WHERE order_code = p1 AND prodcode = p3;
    END IF;
  ELSEIF op = '6' THEN
    UPDATE order_items i JOIN products p ON p.prodcode = i.prodcode SET i.available = p.main_q WHERE i.order_code = p1;
    UPDATE order_items SET strgb = '수집완료', worker = p3 WHERE order_code = p1 AND available = 0;
  END IF;
END //

DELIMITER ;
