-- Databases and the application's MySQL user (MySql.Data 6.9 logs in with mysql_native_password).
CREATE DATABASE IF NOT EXISTS uts_manage CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS uts_customer CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'ellario'@'%' IDENTIFIED BY 'ellario_pw';
CREATE USER IF NOT EXISTS 'ellario'@'localhost' IDENTIFIED BY 'ellario_pw';
GRANT ALL PRIVILEGES ON `uts\_%`.* TO 'ellario'@'%';
GRANT ALL PRIVILEGES ON `uts\_%`.* TO 'ellario'@'localhost';
FLUSH PRIVILEGES;
